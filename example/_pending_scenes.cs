// Placeholder builders until issues 4, 5 and 6 write example/shop_scene.cs, actions_scene.cs and interactions_scene.cs: delete each one then.
using UnityEngine;

public static class interactions_scene { public static void build(hero_scene s) { } }
