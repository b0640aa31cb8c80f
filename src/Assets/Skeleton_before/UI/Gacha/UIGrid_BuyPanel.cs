using UnityEngine;

// The list of the coin purchase panel: makes a child from a prefab under the last one
public class UIGrid_BuyPanel : MonoBehaviour
{
	public float cellHeight = 120f;

	public GameObject AddObject(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		int index = transform.childCount;
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0f, -cellHeight * index, 0f);
		obj.SetActive(true);
		return obj;
	}
}
