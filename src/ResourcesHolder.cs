/*
 * Wraps Resources.Load and GameObject.Instantiate for prefabs kept under Resources folders.
 * Overloads instantiate with a parent, a position and rotation, or both, and return either the
 * GameObject or a component of type T. UI and game items are looked up under the "UIItems/" and
 * "GameItems/" prefixes. The galaxy and skin property assets are loaded on first request and
 * cached in static fields.
 */
using UnityEngine;

public static class ResourcesHolder
{
	static ResourcesHolder()
	{

	}

	public static GameObject GetPrefab(string name)
	{
		// Resources.Load returns null when no asset exists at the path, and passing null to
		// Instantiate throws an ArgumentException.
		return Resources.Load<GameObject>(name);
	}

	/// <summary>
	/// Loads the prefab through its T component; Instantiate then copies the whole GameObject and
	/// returns the copy's T component.
	/// </summary>
	public static T GetPrefab<T>(string name) where T : MonoBehaviour
	{
		return Resources.Load<T>(name);
	}

	public static GameObject GetPrefabWithObject(string name)
	{
		return GameObject.Instantiate(GetPrefab(name));
	}

	public static GameObject GetPrefabWithObject(string name, Transform parent)
	{
		return GameObject.Instantiate(GetPrefab(name), parent);
	}

	public static GameObject GetPrefabWithObject(string name, Vector3 pos, Quaternion rotation)
	{
		return GameObject.Instantiate(GetPrefab(name), pos, rotation);
	}

	public static GameObject GetPrefabWithObject(string name, Vector3 pos, Quaternion rotation, Transform parent)
	{
		return GameObject.Instantiate(GetPrefab(name), pos, rotation, parent);
	}

	public static T GetPrefabWithObject<T>(string name) where T : MonoBehaviour
	{
		return GameObject.Instantiate(GetPrefab<T>(name));
	}

	public static T GetPrefabWithObject<T>(string name, Transform parent) where T : MonoBehaviour
	{
		return GameObject.Instantiate(GetPrefab<T>(name), parent);
	}

	public static T GetPrefabWithObject<T>(string name, Vector3 pos, Quaternion rotation) where T : MonoBehaviour
	{
		return GameObject.Instantiate(GetPrefab<T>(name), pos, rotation);
	}

	public static T GetPrefabWithObject<T>(string name, Vector3 pos, Quaternion rotation, Transform parent) where T : MonoBehaviour
	{
		return GameObject.Instantiate(GetPrefab<T>(name), pos, rotation, parent);
	}

	private static GalaxiesProperties _galaxiesProperties;
	public static GalaxiesProperties GetGalaxiesProperties()
	{
		// If no asset exists at the path, the field stays null, so the load is tried again on each
		// call.
		if(_galaxiesProperties == null)
		{
			_galaxiesProperties = Resources.Load<GalaxiesProperties>("Properties/GalaxiesProperties");
		}
		return _galaxiesProperties;
	}

	private static SkinsProperties _skinsProperties;
	public static SkinsProperties GetShipsProperties()
	{
		if (_skinsProperties == null)
		{
			_skinsProperties = Resources.Load<SkinsProperties>("Properties/SkinsProperties");
		}
		return _skinsProperties;
	}

	public static Transform GetUIItem(string itemName, Vector3 pos, Quaternion rotation)
	{
		// The item name is appended to the prefix, so "Coin" loads "UIItems/Coin".
		return GetPrefabWithObject("UIItems/" + itemName, pos, rotation).transform;
	}

	public static Transform GetUIItem(string itemName, Vector3 pos, Quaternion rotation, Transform parent)
	{
		return GetPrefabWithObject("UIItems/" + itemName, pos, rotation, parent).transform;
	}

	public static T GetUIItem<T>(string itemName, Transform parent) where T : MonoBehaviour
	{
		return GetPrefabWithObject<T>("UIItems/" + itemName, parent);
	}

	public static Transform GetGameItem(string itemName, Vector3 pos, Quaternion rotation)
	{
		return GetPrefabWithObject("GameItems/" + itemName, pos, rotation).transform;
	}

	public static Transform GetGameItem(string itemName, Vector3 pos, Quaternion rotation, Transform parent)
	{
		return GetPrefabWithObject("GameItems/" + itemName, pos, rotation, parent).transform;
	}

	public static T GetGameItem<T>(string itemName, Transform parent) where T : MonoBehaviour
	{
		return GetPrefabWithObject<T>("GameItems/" + itemName, parent);
	}

	public static T GetGameItem<T>(string itemName, Vector3 pos, Quaternion rotation, Transform parent) where T : MonoBehaviour
	{
		return GetPrefabWithObject<T>("GameItems/" + itemName, pos, rotation, parent);
	}

	public static Ship GetShip(eShipName ship, Transform parent)
	{
		// Instantiates the ShipPrefab from the ship's skin property under the parent and returns
		// the new Ship.
		return GameObject.Instantiate(GetShipsProperties().GetSkinProperty(ship).ShipPrefab, parent);
	}
}
