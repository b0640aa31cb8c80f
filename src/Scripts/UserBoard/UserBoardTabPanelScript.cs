/*
 * Holds the tab header for the board: it sets the tab title and forwards the back and help button
 * clicks to callbacks that the owner registers.
 */
using UnityEngine;

namespace UserBoard {
	public class UserBoardTabPanelScript : MonoBehaviour {
		private VoidDelegate callbackRevButton;
		private VoidDelegate callbackHelpButton;

		public void SetTabName( string text ) {
			var comp = this.GetComponent< TabNameSetScript >();
			// With no TabNameSetScript on this object, the title is silently left unchanged.
			if ( comp == null ) {
				return;
			}
			comp.setTabName( text );
		}

		void OnClickRevButton() {
			Debug.Log( "OnClickRevButton" );
			// Clicks that arrive before a callback is registered are ignored.
			if ( callbackRevButton != null ) {
				callbackRevButton();
			}
		}

		public void SetRevButtonCallback( VoidDelegate callback ) {
			callbackRevButton = callback;
		}

		void OnClickHelpButton() {
			Debug.Log( "OnClickHelpButton" );
			if ( callbackHelpButton != null ) {
				callbackHelpButton();
			}
		}
		
		public void SetHelpButtonCallback( VoidDelegate callback ) {
			callbackHelpButton = callback;
		}
	}

}
