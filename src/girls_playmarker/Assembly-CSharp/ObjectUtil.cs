using UnityEngine;

// Helpers for game objects.
public class ObjectUtil
{
	// Destroys the object, if any, and clears the reference to it.
	public static void destroyGameObject( ref GameObject obj )
	{
		if ( obj != null )
		{
			Object.Destroy( obj );
		}
		obj = null;
	}
}
