/*
 * At start, names the sprites in mUISprite "Card0001", "Card0002" and so on, in array order.
 */
using UnityEngine;

public class MemberSelectPanelScript : MonoBehaviour
{
    public UISprite[] mUISprite;

    public MemberSelectPanelScript()
        : base()
    {
    }

    void Awake()
    {
        Debug.Log("test");
    }

    // Use this for initialization
    void Start()
    {
        // i holds the array length and xx is the index; the sprite at index xx gets card number xx
        // + 1, padded to four digits.
        for (int i = mUISprite.Length, xx = 0; i > xx; xx++)
        {
            int aa = xx + 1;
            string path = "Card";
            path += aa.ToString("0000");
            mUISprite[xx].spriteName = path;
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
