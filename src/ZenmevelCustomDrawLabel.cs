using System;
using UnityEngine;

/// <summary>
/// Clickable area whose contents come from a caller draw delegate; it optionally draws a boxed
/// background first.
/// </summary>
public class ZenmevelCustomDrawLabel : AbstractZenmevelControl {
	//recorded by start of last render
	public Rect lastAdjustedScreenBounds;

	public Sprite9PartMeshDefinition CustomBoxStyle = null;

	//is the mouse in the middle of being clicked at this instant?
	private ZenmevelButtonClickDelegate clickDelegate = null;
	public bool IsMouseDown = false;

	//if you just don't want the button to respond to mouse input
	public bool OmitMouseSupport = false;


	//our delegates
	private ZenmevelCustomDrawLabelDelegate itemDrawDelegate = null;


	public ZenmevelCustomDrawLabel() {
		//no use
	}

	public override void OnPreShow() {
		IsMouseDown = false;
	}

	public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate ) {
		clickDelegate = NewClickDelegate;
	}
	public void SetItemDrawDelegate( ZenmevelCustomDrawLabelDelegate NewItemDrawDelegate ) {
		itemDrawDelegate = NewItemDrawDelegate;
	}


	public override void OnInput( Vector3 MousePositionFromTopLeft ) {
		//verify we're in the range, then start doing stuff!
		//the offsets UPTO were all calculcated at the last render, and are
		//simply the positioning of the various elements at the exact time of the draw function
		bool hitArea = false;
		if ( !OmitMouseSupport ) {
			// While IsMouseDown stays set, further mouse-downs cannot count as a new hit until a
			// mouse-up clears it.
			if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
				!IsMouseDown ) {
				hitArea = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
			}
		}

		hitArea = CanReceiveMouseInput && hitArea;

		// A keyboard confirm aimed at this control counts as a hit even without the mouse, and the
		// flag is consumed so it fires once.
		if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this ) {
			hitArea = true;
			ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
		}

		hitArea = IsEnabled && hitArea;

		//hit any part of this button
		if ( hitArea || IsMouseDown ) {
			ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
		}
		if ( hitArea ) {
			IsMouseDown = true;
			if ( clickDelegate != null ) {
				// Button 1 is the right mouse button.
				ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( clickDelegate, ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1 );
			} else
				Game.Instance.PlaySound( "Buzz", SoundType.Interface );
		} else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
			IsMouseDown = false;
		TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
	}

	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

		Rect lastAdjustedScreenBounds = GetBounds( ParentBounds );
		this.lastAdjustedScreenBounds = lastAdjustedScreenBounds;
		
		if ( CustomBoxStyle != null ) {
			R.Draw9PartSprite( this.CustomBoxStyle, Mathf.RoundToInt( lastAdjustedScreenBounds.x ), Mathf.RoundToInt( lastAdjustedScreenBounds.y ),
				Mathf.RoundToInt( lastAdjustedScreenBounds.width ), Mathf.RoundToInt( lastAdjustedScreenBounds.height ), true, DrawIn.ScreenUnits,
				DrawColor, DrawLayer );
		}

		if ( this.itemDrawDelegate != null ) {
			itemDrawDelegate( R, DrawLayer, ZenmevelRectangle.FromUnityRect( lastAdjustedScreenBounds ), DrawColor.a );
		}
	}
	public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		//no use
	}
}
