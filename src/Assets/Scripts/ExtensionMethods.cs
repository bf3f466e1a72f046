/*
 * Collects static extension helpers used across the game. They cover animation-curve easing,
 * particle tinting, transform and sorting resets, and conversions between colors and six-digit hex
 * strings. They also include string formatting and a large set of LitJson JsonData utilities that
 * read, search, shuffle, remove from and clone arrays and objects through their IList and
 * IDictionary views. Several JSON helpers build on each other: RemoveString uses IndexOf and
 * RemoveAt, RemoveAt uses GetKeyByIndex for objects, and AddOrSetFloat uses ContainsKey, ToFloat
 * and Remove.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;

public static class ExtensionMethods
{
	/// <summary>
	/// Tangent values written to curve keys: 2 gives a steep slope at that key, 0 a flat one.
	/// </summary>
	private const float k_BezierEaseIn = 2f;
	private const float k_BezierLinear = 0f;
	static readonly System.Random sharedRandom = new System.Random();

	/// <summary>
	/// Keyframe is a struct and keys returns a copy, so the edited key must be written back with
	/// MoveKey or the curve stays unchanged.
	/// </summary>
	public static void SetTangents(this AnimationCurve animationCurve, int index, float inTangent, float outTangent)
	{
		Keyframe keyframe = animationCurve.keys[index];
		keyframe.inTangent = inTangent;
		keyframe.outTangent = outTangent;
		animationCurve.MoveKey(index, keyframe);
	}
	
	public static void EaseIn(this AnimationCurve animationCurve)
	{
		// This assumes the curve has at least two keys and touches only keys 0 and 1.
		animationCurve.SetTangents(0, k_BezierEaseIn, k_BezierEaseIn);
		animationCurve.SetTangents(1, k_BezierLinear, k_BezierLinear);
	}
	
	public static void EaseOut(this AnimationCurve animationCurve)
	{
		animationCurve.SetTangents(0, k_BezierLinear, k_BezierLinear);
		animationCurve.SetTangents(1, k_BezierEaseIn, k_BezierEaseIn);
	}
	
	public static void PlayFromStart(this UITweener twn)
	{
		twn.ResetToBeginning();
		twn.PlayForward();
	}
	
	public static void TintColor(this ParticleSystem ps, Color c, bool withChildren = false)
	{
		if(withChildren)
		{
			// GetComponentsInChildren includes the root system, so every system, ps included, is
			// tinted exactly once through the non-recursive branch.
			ParticleSystem[] arrPs = ps.transform.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < arrPs.Length; i++)
			{
				arrPs[i].TintColor(c);
			}
		}
		else
		{
			ps.startColor = Utils.TintColor(ps.startColor, c);
		}
	}
	
	public static void ZeroToParent(this Transform trans, bool pos = true, bool rot = true, bool scale = true)
	{
		if(pos)
		{
			trans.localPosition = Vector3.zero;
		}
		if(rot)
		{
			trans.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if(scale)
		{
			trans.localScale = Vector3.one;
		}
	}
	
	public static string ToColorTagged(this string str, string color)
	{
		// Wraps text in bracketed color tags, e.g. "hi".ToColorTagged("ff0000") gives
		// "[ff0000]hi[-]".
		return "[" + color + "]" + str + "[-]";
	}
	
	/// <summary>
	/// Each channel is scaled to 0–255 and split into two hex digits; alpha is ignored. For
	/// example, r=1 gives 255, and 255/16 floors to 15 while 255%16 is 15, so both digits come from
	/// GetHex(15).
	/// </summary>
	public static string ToHex(this Color color)
	{
		float r = Mathf.Round(color.r * 255f);
		float g = Mathf.Round(color.g * 255f);
		float b = Mathf.Round(color.b * 255f);
		
		string firstChar = Utils.GetHex(Mathf.FloorToInt(r / 16f)).ToString();
		string secondChar = Utils.GetHex(Mathf.RoundToInt(r % 16f)).ToString();
		
		string thirdChar = Utils.GetHex(Mathf.FloorToInt(g / 16f)).ToString();
		string fourthChar = Utils.GetHex(Mathf.RoundToInt(g % 16f)).ToString();
		
		string fifthChar = Utils.GetHex(Mathf.FloorToInt(b / 16f)).ToString();
		string sixthChar = Utils.GetHex(Mathf.RoundToInt(b % 16f)).ToString();
		
		return firstChar + secondChar + thirdChar + fourthChar + fifthChar + sixthChar;
	}
	
	public static Color ToColor(this string color)
	{
		// Reads the first six characters as RRGGBB with no leading marker, high digit first. Alpha
		// is always 1.
		float r = (Utils.HexToInt(color[1]) + Utils.HexToInt(color[0]) * 16f)/255f;
		float g = (Utils.HexToInt(color[3]) + Utils.HexToInt(color[2]) * 16f)/255f;
		float b = (Utils.HexToInt(color[5]) + Utils.HexToInt(color[4]) * 16f)/255f;
		
		return new Color() {r = r, g=g , b= b, a = 1};
	}
	
	public static float PlusAbsolute(this float @this, float increment)
	{
		// Grows the magnitude while keeping the sign, e.g. -3 plus 2 gives -5. Zero counts as
		// positive.
		return (Mathf.Abs (@this) + increment) * (@this >= 0 ? 1 : -1);
	}
	
	public static int PlusAbsolute(this int @this, int increment)
	{
		return (Mathf.Abs (@this) + increment) * (@this >= 0 ? 1 : -1);
	}
	
	public static string[] ToArrayString(this JsonData @this)
	{
		if (! @this.IsArray) return null;
		List<string> strings = new List<string>();
		for (int i = 0; i < @this.Count; i++)
		{
			strings.Add(@this[i].ToString());
		}
		return strings.ToArray();
	}
	
	/// <summary>
	/// These parse the value's string form, so the parse methods throw on text that does not match.
	/// float.Parse uses the current culture.
	/// </summary>
	public static bool ToBool(this JsonData @this)
	{
		return bool.Parse(@this.ToString());
	}
	
	public static int ToInt(this JsonData @this)
	{
		return int.Parse(@this.ToString());
	}
	
	public static float ToFloat(this JsonData @this)
	{
		return float.Parse(@this.ToString());
	}
	
	public static bool IsInRange(this float @this, float min, float max)
	{
		if (@this >= min && @this <= max) return true;
		return false;
	}
	
	/// <summary>
	/// The values act as ascending upper bounds, and the first bucket starts at 0. Bounds are
	/// inclusive, so a value on a boundary goes to the lower index. With bounds (10,20,30): 15
	/// gives 1, 10 gives 0, and a negative value or anything above 30 gives -1.
	/// </summary>
	public static int GetIndexInRangeArray(this float @this, params float[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			float prev = 0;
			if (i > 0) prev = array[i - 1];
			
			float next = array[i];
			if (IsInRange(@this, prev, next))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same bucket rule as the array version, with each bound parsed from a JSON element. A
	/// non-array returns -1.
	/// </summary>
	public static int GetIndexInRangeJson(this float @this, JsonData jsonArray)
	{
		if (! jsonArray.IsArray) return -1;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			float prev = 0;
			if (i > 0) prev = float.Parse(jsonArray[i - 1].ToString());
			
			float next = float.Parse(jsonArray[i].ToString());
			if (IsInRange(@this, prev, next))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Applies the order to this object's renderer and, recursively, to every descendant.
	/// </summary>
	public static void SetSortingOrder(this GameObject go, int sortingOrder)
	{
		if (go.GetComponent<Renderer>() != null)
		{
			go.GetComponent<Renderer>().sortingOrder = sortingOrder;
		}
		for (int i = 0; i < go.transform.childCount; i++)
		{
			SetSortingOrder(go.transform.GetChild(i).gameObject, sortingOrder);
		}
	}
	
	/// <summary>
	/// Appends one {"label": s} object per string to data, changing it in place, and returns the
	/// same instance.
	/// </summary>
	public static JsonData ToListDataFromLabels(this JsonData data, params string[] strings)
	{
		for (int i = 0; i < strings.Length; i++)
		{
			JsonData listData = new JsonData();
			listData["label"] = strings[i];
			data.Add(listData);
		}
		return data;
	}
	
	/// <summary>
	/// Replaces every occurrence of each character in chars, e.g. "a-b_c".ReplaceIn("-_") gives
	/// "abc".
	/// </summary>
	public static string ReplaceIn(this string @this, string chars, string newValue = "")
	{
		string retVal = @this;
		foreach (char item in chars)
		{
			retVal = retVal.Replace(item.ToString(), newValue);
		}
		return retVal;
	}
	
	public static string ToUpperFirstLetter(this string @this)
	{
		// An empty string makes Substring(0,1) throw.
		@this = @this.Substring(0, 1).ToUpper() + @this.Substring(1);
		return @this;
	}
	
	public static string ToUpperFirstLetterWithSpaces(this string @this)
	{
		@this = @this.Substring(0, 1).ToUpper() + @this.Substring(1);
		int i = 0;
		// The foreach walks the original string, because strings are immutable and reassigning
		// @this does not change the enumerator, while i indexes the growing copy. The extra i++
		// after an insert skips the new space. Trace for "myFooBar": spaces go in before F and B,
		// giving "My Foo Bar".
		foreach(var letter in @this)
		{
			if (i > 0 && char.IsUpper(@this[i]) && @this[i - 1] != ' ')
			{
				@this = @this.Insert(i, " ");
				i++;
			}
			i++;
		}
		
		return @this;
	}
	
	public static bool In(this float @this, params float[] values)
	{
		// Matching is exact equality, so floats must be bit-for-bit equal.
		List<float> list = new List<float>(values);
		
		return list.Contains(@this);
	}
	
	public static bool In(this int @this, params int[] values)
	{
		List<int> list = new List<int>(values);
		
		return list.Contains(@this);
	}
	
	public static bool In(this string @this, params string[] values)
	{
		for(int i = 0; i < values.Length; i++)
		{
			if(@this == values[i])
			{
				return true;
			}
		}
		return false;
	}
	
	public static string ToLongString(this List<string> @this)
	{
		// Joins with bare commas and no spaces; an empty list gives an empty string.
		string str = string.Empty;
		for (int i = 0; i < @this.Count; i++)
		{
			str += @this[i];
			if (i < @this.Count - 1) str += ",";
		}
		return str;
	}
	
	/// <summary>
	/// The shuffle that not using JsonData.Shuffle()
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		// Fisher–Yates in place: each position from the end swaps with a random index at or below
		// it. The one static Random is reused so that rapid calls do not share a time-based seed.
		System.Random rng = sharedRandom;
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
	
	public static string GetKeyByIndex(this JsonData jsonData, int index)
	{
		// Keys come in the order the IDictionary view lists them. An index past the end returns
		// null, but a negative index throws.
		IEnumerable<string> keys = ((IDictionary)jsonData).Keys as IEnumerable<string>;
		List<string> keysList = new List<string>(keys);
		if (index > keysList.Count - 1)
		{
			return null;
		}
		return keysList[index];
	}
	
	public static JsonData Shuffle(this JsonData jsonData, bool apply = false)
	{
		if (jsonData == null || ! jsonData.IsArray) return jsonData;
		// Without apply, the elements are copied into a new array and that array is shuffled,
		// leaving the input's order untouched; the elements themselves are shared. With apply, the
		// input is shuffled in place. A null or non-array value comes back unchanged.
		if (! apply)
		{
			JsonData tempData = jsonData;
			jsonData = new JsonData();
			for (int i = 0; i < tempData.Count; i++)
			{
				jsonData.Add(tempData[i]);
			}
		}
		
		System.Random rng = sharedRandom;
		int n = jsonData.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			JsonData value = jsonData[k];
			jsonData[k] = jsonData[n];
			jsonData[n] = value;
		}
		
		return jsonData;
	}
	
	public static List<JsonData> ToList(this JsonData jsonData)
	{
		if (jsonData == null || ! jsonData.IsArray) return null;
		
		List<JsonData> list = new List<JsonData>();
		for (int i = 0; i < jsonData.Count; i++)
		{
			list.Add(jsonData[i]);
		}
		
		return list;
	}
	
	public static bool ContainsKey(this JsonData data, string key)
	{
		// Returns false for null or non-object data instead of throwing.
		bool result = false;
		if (data == null) return result;
		if (! data.IsObject) return result;
		
		IDictionary iDict = data as IDictionary;
		if (iDict == null) return result;
		
		if (iDict.Contains(key))
			result = true;
		
		return result;
	}
	
	public static int GetIndexByKey(this JsonData data, string key)
	{
		IEnumerable<string> keys = ((IDictionary)data).Keys as IEnumerable<string>;
		List<string> keysList = new List<string>(keys);
		return keysList.IndexOf(key);
	}
	
	/// <summary>
	/// Note the argument order, value before key. Each element's field is compared by its string
	/// form, and the first match's index wins.
	/// </summary>
	public static int GetObjectIndexWithKeyValue(this JsonData data, string value, string key)
	{
		if (data.IsArray)
		{
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].IsObject && ContainsKey(data[i], key))
				{
					if (data[i][key].ToString() == value)
					{
						return i;
					}
				}
			}
		}
		return -1;
	}
	
	public static bool ContainsString(this JsonData data, string value)
	{
		// A string value matches on any substring, while array elements must equal value exactly.
		if (data.IsString && data.ToString().Contains(value)) return true;
		if (data.IsArray)
		{
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].ToString() == value)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public static void Remove(this JsonData data, string key)
	{
		// Arrays are left untouched; otherwise the key is removed through the IDictionary view.
		if (data.IsArray) return;
		
		IDictionary iDict = data as IDictionary;
		iDict.Remove(key);
	}
	
	public static int IndexOf(this JsonData data, object obj)
	{
		if (data.IsArray)
		{
			var iList = data as IList;
			if (obj is JsonData)
			{
				// Array elements are JsonData, so a plain value is wrapped before comparing. The
				// object branch compares obj directly against the stored values.
				return iList.IndexOf(obj);
			}
			else
			{
				return iList.IndexOf(new JsonData(obj));
			}
		}
		else
		{
			IEnumerable<object> values = ((IDictionary)data).Values as IEnumerable<object>;
			List<object> valuesList = new List<object>(values);
			return valuesList.IndexOf(obj);
		}
	}
	
	public static void RemoveAt(this JsonData data, int index)
	{
		if (data.IsArray)
		{
			IList iList = data as IList;
			iList.RemoveAt(index);
		}
		else
		{
			// For objects, the index is mapped to a key through GetKeyByIndex, in the same key
			// order.
			string key = data.GetKeyByIndex(index);
			IDictionary iDict = data as IDictionary;
			iDict.Remove(key);
		}
	}
	
	public static JsonData RemoveString(this JsonData data, string value)
	{
		// Only the first match is removed; nothing happens when there is none.
		int index = data.IndexOf(value);
		if (index >= 0)
			data.RemoveAt(index);
		return data;
	}
	
	/// <summary>
	/// Instantiates the prefab.
	/// </summary>
	/// <returns>The prefab.</returns>
	/// <param name="go">Parent GameObject</param>
	/// <param name="itemPrefab">Item prefab.</param>
	/// <param name="resetScale">If set to <c>true</c> reset scale.</param>
	/// <param name="resetPos">If set to <c>true</c> reset position.</param>
	public static T InstantiatePrefab<T>(this GameObject go, GameObject itemPrefab, bool resetScale = true, bool resetPos = true) where T : class
	{
		GameObject itemGO = InstantiatePrefab(go, itemPrefab, resetScale, resetPos);
		// A missing component of type T is added, unless T is GameObject itself, in which case the
		// new object is returned as is.
		if (typeof(T) != typeof(GameObject) && itemGO.GetComponent(typeof(T)) == null)
		{
			itemGO.AddComponent(typeof(T));
		}
		return typeof(T) == typeof(GameObject) ? itemGO as T : itemGO.GetComponent(typeof(T)) as T;
	}
	
	public static GameObject InstantiatePrefab(this GameObject go, GameObject itemPrefab, bool resetScale = true, bool resetPos = true)
	{
		GameObject itemGO = GameObject.Instantiate(itemPrefab);
		// Parenting via transform.parent keeps world placement, so local scale and position are
		// then reset as requested.
		itemGO.transform.parent = go.transform;
		if (resetScale)
		{
			itemGO.transform.localScale = Vector3.one;
		}
		if (resetPos)
		{
			itemGO.transform.localPosition = Vector3.zero;
		}
		
		return itemGO;
	}
	
	public static T GetOrAddComponent<T>(this GameObject go, bool disableC = false) where T : class
	{
		if (go.GetComponent(typeof(T)) == null)
		{
			return go.AddComponent(typeof(T)) as T;
		}
		else
		{
			return go.GetComponent(typeof(T)) as T;
		}
	}
	
	public static string ToFormatedJson(this JsonData data)
	{
		StringWriter stringWriter = new StringWriter();
		JsonWriter jsonWriter = new JsonWriter(stringWriter);
		// Validate off lets the writer emit the data without structural checks, and PrettyPrint
		// adds indentation.
		jsonWriter.Validate = false;
		jsonWriter.PrettyPrint = true;
		data.ToJson(jsonWriter);
		
		return stringWriter.ToString();
	}
	
	/// <summary>
	/// Lazily yields the sequence with a block of numElements starting at startIndex moved to sit
	/// before the original element at insertionPoint. For example, [a,b,c,d,e] with (1,3,2) gives
	/// a,d,e,b,c, and with (4,0,2) gives c,d,a,b,e. Each ElementAt and Count can re-walk a non-list
	/// source.
	/// </summary>
	public static IEnumerable<T> MoveSection<T>(this IEnumerable<T> @this, int insertionPoint, int startIndex, int numElements)
	{
		for (int i = 0; i < Math.Min(insertionPoint, startIndex); i++)
			yield return @this.ElementAt(i);
		
		if (insertionPoint < startIndex)
		{
			for (int i = startIndex; i < startIndex + numElements; i++)
				yield return @this.ElementAt(i);
			
			for (int i = insertionPoint; i < startIndex; i++)
				yield return @this.ElementAt(i);
			
			for (int i = startIndex + numElements; i < @this.Count(); i++)
				yield return @this.ElementAt(i);
		}
		else
		{
			// Copy up to insertion point.
			for (int i = startIndex + numElements; i < insertionPoint; i++)
				yield return @this.ElementAt(i);
			
			for (int i = startIndex; i < startIndex + numElements; i++)
				yield return @this.ElementAt(i);
			
			for (int i = insertionPoint; i < @this.Count(); i++)
				yield return @this.ElementAt(i);
		}
	}
	
	public static float AddOrSetFloat(this JsonData @this, string key, float value = 1, bool removeIfZero = false)
	{
		if (!@this.ContainsKey(key))
		{
			// A missing key is created with value, the same as adding to zero; an existing one is
			// parsed as float and incremented.
			@this[key] = value;
		}
		else
		{
			@this[key] = (@this[key].ToFloat() + value);
		}
		float currentValue = @this[key].ToFloat();
		// For example, 2 plus -2 with removeIfZero gives 0: the key is removed and 0 is returned.
		if (removeIfZero && currentValue <= 0)
		{
			@this.Remove(key);
		}
		
		return currentValue;
	}
	
	public static void SetSizePercent(this UISprite @this, float percent = 1)
	{
		// Resets to pixel-perfect size first so the percentage applies to native size. Casting
		// truncates, e.g. 101*0.5 becomes 50.
		@this.MakePixelPerfect();
		@this.width = (int)(@this.width * percent);
		@this.height = (int)(@this.height * percent);
	}
	
	public static JsonData CloneData(this JsonData @this, bool isChildRef = false)
	{
		// Scalars are returned as the same instance, and arrays are copied shallowly, sharing
		// their elements.
		if(! @this.IsObject && ! @this.IsArray)
		{
			return @this;
		}
		
		JsonData cloneData = new JsonData();
		if(@this.IsArray)
		{
			for(int i = 0; i < @this.Count; i++)
			{
				cloneData.Add(@this[i]);
			}
		}
		else
		{
			for(int i = 0; i < @this.Count; i++)
			{
				// With isChildRef, child values are shared. Otherwise strings and booleans are
				// copied, every number is stored from a float (so ints lose their integer type),
				// and nested objects or arrays are cloned recursively.
				if(isChildRef)
				{
					cloneData[@this.GetKeyByIndex(i)] = @this[i];
				}
				else
				{
					if(@this[i].IsString)
					{
						cloneData[@this.GetKeyByIndex(i)] = @this[i].ToString();
					}
					else if(@this[i].IsInt || @this[i].IsLong || @this[i].IsDouble)
					{
						cloneData[@this.GetKeyByIndex(i)] = @this[i].ToFloat();
					}
					else if(@this[i].IsBoolean)
					{
						cloneData[@this.GetKeyByIndex(i)] = @this[i].ToBool();
					}
					else
					{
						cloneData[@this.GetKeyByIndex(i)] = @this[i].CloneData();
					}
				}
			}
		}
		
		return cloneData;
	}
	
	public static void SetAlpha(this Graphic g, float alpha)
	{
		// Color is a struct, so it is copied, changed and assigned back.
		Color c = g.color;
		c.a = alpha;
		g.color = c;
	}
}
