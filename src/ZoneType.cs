/// <summary>
/// Kinds of zone: None as zero, then six others.
/// </summary>
public enum ZoneType {
	None = 0,
	Slow,
	Ice,
	Shovel,
	Camera,
	Fall,
	Hit
}
