/*
 * Keeps key-value save data in memory and stores it through Unity PlayerPrefs. Each
 * naps_saves_slot holds separate string, int and float dictionaries. Its setters mark the slot
 * dirty; flush writes each dictionary as one delimited string under the slot name plus a type
 * suffix, and load clears the slot and parses those strings back. naps_save builds four named
 * slots, loads all of them when constructed, and forwards each call to the slot chosen by
 * current_slot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class naps_saves_slot
{
	public string slot_name;
	
	/// <summary>
	/// Counts of Set calls since the last flush that wrote; that flush resets them to zero.
	/// </summary>
	private int stats_strings=0;
	private int stats_ints=0;
	private int stats_floats=0;
	
	Dictionary<string, string> strings;
	Dictionary<string, int> ints;
	Dictionary<string, float> floats;
	/// <summary>
	/// Set by every Set method and cleared only by a flush that writes, so flush does nothing until
	/// a value is set; clear and load leave it unchanged.
	/// </summary>
	private bool need_save=false;
	
	public naps_saves_slot()
	{
		strings = new Dictionary<string, string>();
		ints = new Dictionary<string, int>();
		floats = new Dictionary<string, float>();
	}
	public bool get_need_save() { return need_save; }
	public void flush()
	{
		if (need_save)
		{
			need_save=false;
			stats_strings=0;
			stats_ints=0;
			stats_floats=0;
			
			String save_strings = String.Empty;
			String save_ints = String.Empty;
			String save_floats = String.Empty;
			
			string[] arr;
			arr = new string[strings.Count];
			strings.Keys.CopyTo(arr,0);
			for (int i=0; i<strings.Keys.Count; i++)
			{
				// Each entry is written as key|value§, so a key containing '|', or a key or value
				// containing '§', will not read back as written.
				save_strings += (arr[i]+"|"+strings[arr[i]].ToString()+"§");
			}
			
			arr = new string[ints.Count];
			ints.Keys.CopyTo(arr,0);
			for (int i=0; i<ints.Keys.Count; i++)
			{
				save_ints += (arr[i]+"|"+ints[arr[i]].ToString(CultureInfo.InvariantCulture)+"§");
			}
			
			arr = new string[floats.Count];
			floats.Keys.CopyTo(arr,0);
			for (int i=0; i<floats.Keys.Count; i++)
			{
				// Floats are written and parsed in the invariant culture, so a culture change between
				// save and load reads them back the same.
				save_floats += (arr[i]+"|"+floats[arr[i]].ToString(CultureInfo.InvariantCulture)+"§");
			}

			// For a slot named "pSLOT_A" the keys are "pSLOT_A_strings_", "pSLOT_A_ints_" and
			// "pSLOT_A_floats_", the same three that load reads.
			PlayerPrefs.SetString(slot_name+"_strings_", save_strings);
			PlayerPrefs.SetString(slot_name+"_ints_", save_ints);
			PlayerPrefs.SetString(slot_name+"_floats_", save_floats);
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Empties memory only; stored data stays until a later flush writes.
	/// </summary>
	public void clear()
	{
		strings.Clear();
		ints.Clear();
		floats.Clear();
	}
	public void load()
	{
		String s_ints = String.Empty;
		String s_floats = String.Empty;
		String s_strings = String.Empty;

		// Clearing first leaves the dictionaries holding just the stored entries, so unflushed
		// changes are dropped.
		clear();
		
		s_strings = PlayerPrefs.GetString(slot_name+"_strings_");
		s_ints = PlayerPrefs.GetString(slot_name+"_ints_");
		s_floats = PlayerPrefs.GetString(slot_name+"_floats_");
				
		char[] delimiters = new char[] { '§' };
		
		// A key never saved reads as an empty string, which splits into one empty element with no
		// '|' and is skipped; the empty element after the trailing '§' is skipped the same way.
		string[] arrs = s_strings.Split(delimiters);
		string[] arri = s_ints.Split(delimiters);
		string[] arrf = s_floats.Split(delimiters);
			
		if (arrs!=null)
			for (int i=0; i<arrs.Length; i++)
				{
					// Splitting at the first '|' only keeps any further '|' inside the string
					// value.
					string[] parse_values = arrs[i].Split('|', 2);
					if (parse_values.Length>=2)
						strings.Add(parse_values[0], parse_values[1]);
				}

		if (arri!=null)
			for (int i=0; i<arri.Length; i++)
				{
					// Ints and floats split at every '|' but use only the first two parts.
					string[] parse_values = arri[i].Split('|');
					if (parse_values.Length>=2)
						ints.Add(parse_values[0], int.Parse(parse_values[1], CultureInfo.InvariantCulture));
				}
			
		if (arrf!=null)
			for (int i=0; i<arrf.Length; i++)
			{
				string[] parse_values = arrf[i].Split('|');
				if (parse_values.Length>=2)
					floats.Add(parse_values[0], float.Parse(parse_values[1], CultureInfo.InvariantCulture));
			}
	}
	public void SetInt(string key, int value)
	{
		if (!ints.ContainsKey(key))
			ints.Add(key, value);
		else
			ints[key]=value;
		need_save=true;
		stats_ints++;
	}
	public void SetFloat(string key, float value)
	{
		if (!floats.ContainsKey(key))
			floats.Add(key, value);
		else
			floats[key]=value;
		need_save=true;
		stats_floats++;
	}
	public void SetString(string key, string value)
	{
		if (!strings.ContainsKey(key))
			strings.Add(key, value);
		else
			strings[key]=value;
		need_save=true;
		stats_strings++;
	}
	public int GetInt(string key)
	{
		int ret=0;
		// A missing key returns 0, since TryGetValue writes the default value on a miss.
		ints.TryGetValue( key, out ret);
		return ret;
	}
	public float GetFloat(string key)
	{
		float ret=0;
		floats.TryGetValue( key, out ret);
		return ret;
	}
	public string GetString(string key)
	{
		string ret=String.Empty;
		// A missing key yields an empty string rather than null.
		if (strings.TryGetValue( key, out ret)==false)
			ret = String.Empty;
		return ret;
	}	
}

public class naps_save
{
	public string slot_prefix = String.Empty;
	
	private naps_saves_slot[] slots;
	
	private int current_slot=0;//A

	public naps_save(string prfx="")
	{
		slot_prefix = prfx;
		
		slots = new naps_saves_slot[4];
		for (int i=0; i<slots.Length; i++)
		{
			slots[i] = new naps_saves_slot();
		}
		slots[0].slot_name = slot_prefix+"SLOT_A";
		slots[1].slot_name = slot_prefix+"SLOT_B";
		slots[2].slot_name = slot_prefix+"SLOT_C";
		slots[3].slot_name = slot_prefix+"EMPTY";
		
		// Every slot is read here, so the Get methods can read any slot by index without selecting
		// it.
		for (int i=0; i<slots.Length; i++)
			slots[i].load();
	}
	
	public void set_current_slot(int n)
	{
		// n is stored unchecked and must be 0 to 3, or every later forwarding call throws
		// IndexOutOfRangeException.
		current_slot=n;
	}
	
	public bool get_need_save()
	{
		return slots[current_slot].get_need_save();
	}

	public int get_current_slot()
	{
		return current_slot;
	}
	
	public void clear()
	{
		slots[current_slot].clear();
	}
	public void load()
	{
		slots[current_slot].load();
	}
	public void flush()
	{
		slots[current_slot].flush();
	}

	public void SetInt(string key, int value)
	{
		slots[current_slot].SetInt(key, value);
	}
	public void SetFloat(string key, float value)
	{
		slots[current_slot].SetFloat(key, value);
	}
	public void SetString(string key, string value)
	{
		slots[current_slot].SetString(key, value);
	}
	
	public int GetInt(string key, int slt=-1)
	{
		// slt of -1 means the current slot; any other value reads that slot directly without
		// changing current_slot.
		if (slt==-1) return slots[current_slot].GetInt(key);
		else return slots[slt].GetInt(key);
	}
	public float GetFloat(string key, int slt=-1)
	{
		if (slt==-1) return slots[current_slot].GetFloat(key);
		else return slots[slt].GetFloat(key);
	}
	public string GetString(string key, int slt=-1)
	{
		if (slt==-1) return slots[current_slot].GetString(key);
		else return slots[slt].GetString(key);
	}
}
