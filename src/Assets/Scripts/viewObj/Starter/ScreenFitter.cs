/*
 * Letterboxes or pillarboxes an NGUI UIRoot and its GUI camera to the screen's aspect ratio. Awake
 * locks all three UIRoot heights to manualHeight, and Start runs SetScreenParam once to work out
 * the UI height and a centred camera viewport.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenFitter : MonoBehaviour {
	public	UIRoot	uiRoot;
	public	Camera	guiCamera;
	public	bool	executeInUpdate = true;

	public	int	manualWidth	= 960;
	public	int	manualHeight	= 640;
	public	int	maxWidth	= 1136;
	public	int	maxHeight	= 640;

	void	Awake(){
		if( uiRoot == null )	uiRoot = GetComponent<UIRoot>();
		if( guiCamera == null )	guiCamera = GetComponentInChildren<Camera>();

		uiRoot.manualHeight = manualHeight;
		uiRoot.maximumHeight = manualHeight;
		uiRoot.minimumHeight = manualHeight;
		
	}

	void	Start(){
		SetScreenParam();
	}

	void	Update(){
	}

	void	SetScreenParam(){
		Rect	cameraRect;

		int	UIHeight;
		// r is above 1 when the screen is taller than the design aspect. For example, a 1024x768
		// screen against 960x640 gives r 1.125 and UIHeight 720. That is above maxHeight, so h is
		// about 0.889 and the bars are about 0.056 each.
		float r = ((float)Screen.height * manualWidth) / ((float)Screen.width * manualHeight);

		if( r > 1f ) {
			UIHeight = (int)(manualHeight * r);

			float	h;
			if( UIHeight > maxHeight ){
				h = ((float)Screen.width * maxHeight) / ((float)Screen.height * manualWidth);
			} else {
				h = ((float)Screen.width * UIHeight) / ((float)Screen.height * manualWidth);
			}

			if( h > 1f )	h = 1f;
			cameraRect = new Rect( 0, (1f-h)*0.5f, 1f, h );
		} else {
			UIHeight = manualHeight;
			// On a wider screen, such as 2436x1125, w is about 0.82. This keeps the view no wider
			// than maxWidth at the design height.
			float	w = ((float)Screen.height * maxWidth) / ((float)Screen.width * UIHeight);
			if( w > 1f )	w = 1f;
			cameraRect = new Rect((1f-w)*0.5f, 0, w, 1f );
		}

		if(	uiRoot.manualHeight != UIHeight ){
			uiRoot.manualHeight = UIHeight;
			uiRoot.maximumHeight = UIHeight;
			uiRoot.minimumHeight = UIHeight;
		}
		if( cameraRect != guiCamera.rect )	guiCamera.rect = cameraRect;
		// The orthographic size follows the viewport height.
		if( guiCamera.orthographicSize != cameraRect.height ){
			guiCamera.orthographicSize = cameraRect.height;
		}
	}
}
