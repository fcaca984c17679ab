/*
 * Shows a popup that lists, for each race the player has officially contacted, one text line per
 * current civic, military and special action and per technology being researched. Show initializes
 * the window on first use, fills the list and marks it for drawing. Every pre-render rebuilds the
 * list and recenters the window, pushing it up if its bottom comes within 250 pixels of the
 * screen's bottom edge. Close hides the window and resets it through ReinitializeForNewGame.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a contract with a color string.
/// </summary>
public class ContractDisplayLineItem {
	public Contract C;
	public string itemPortionColor;

	public ContractDisplayLineItem( Contract C, string itemPortionColor ) {
		this.C = C;
		this.itemPortionColor = itemPortionColor;
	}
}

public class CurrentActivityWindow : AbstractZenmevelWindow {
	/// <summary>
	/// Eagerly created single instance; the constructor is private, so callers go through this
	/// field.
	/// </summary>
	public static CurrentActivityWindow Instance = new CurrentActivityWindow();

	//not static!
	private ZenmevelButtonTextlineSet RaceButtons = null;
	private ZenmevelButton closeButton = null;

	private CurrentActivityWindow() {
		this.AllowsDragging = false;
		this.DrawLayer = DrawLayer.GUI_LesserPopups;
		this.OverrideBackgroundStyle = Game.defPanelDark;
		this.ShouldDrawUnderlyingBox = true;
	}

	/// <summary>
	/// RaceButtons is only created in SubclassInit, so before the first Init it is still null and
	/// must not be cleared.
	/// </summary>
	protected override void SubclassReinitializeForNewGame() {
		if ( this.HasInitialized ) {
			this.RaceButtons.ClearItems();
		}
	}

	protected override void SubclassInit() {
		this.ToolbarText = Language.Current.GetValue( "CurrentActivityWindow_Header" );

		int width = 800;
		int lineHeight = 20;

		// 820 wide, and tall enough for 16 lines of 20 pixels plus 26 of padding, which is 346
		// pixels.
		this.RaceButtons = this.AddButtonTextlineSet( width + 20, lineHeight * 16 + 26, null, null );
		this.RaceButtons.CenterTextHorizontally = false;

		this.closeButton = this.AddButton( 110, 26, Language.Current.GetValue( "CurrentActivityWindow_Close" ), delegate( bool RightButton ) {
			this.Close();
		} );

		this.SetFromControls();
		this.CenterWindow();
	}

	public void Close() {
		this.ShouldBeDrawnNextGUIFrame = false;
		this.ReinitializeForNewGame();
	}

	/// <summary>
	/// Rebuilding here keeps the list current on every drawn frame, even without a notification.
	/// For example, with ActualHeight 1080 and a 346-pixel-tall box whose bottom passes 830, Y
	/// becomes 1080 - 346 - 250 = 484.
	/// </summary>
	protected override bool SubclassPreRender() {
		this.PopulateData();
		
		this.CenterWindow();
		if ( this.windowBoxBounds.yMax > Game.Instance.ActualHeight - 250 )
			this.SetY( Mathf.RoundToInt( Game.Instance.ActualHeight - this.windowBoxBounds.height - 250 ) );
		
		return base.SubclassPreRender();
	}

	/// <summary>
	/// Init must run first, because PopulateData uses RaceButtons, which Init creates.
	/// </summary>
	public void Show() {
		if ( !this.HasInitialized )
			this.Init();

		this.PopulateData();

		this.ShouldBeDrawnNextGUIFrame = true;
	}

	private void PopulateData() {
		this.RaceButtons.ClearItems();
		for ( int i = 0; i < World.Instance.RacesPlayerHasMadeOfficialContactWith.Count; i++ ) 
		{
			RaceType race = World.Instance.RacesPlayerHasMadeOfficialContactWith[i];
			RaceState selfData = race.GetData().State;

			// Races that are betrayal-controlled or no longer alive get no lines.
			if ( selfData.IsBetrayalControlledRace || !selfData.GetIsStillAlive( true ) )
				continue;

			string influenceString = selfData.GetInfluenceString();

			// One temporary buffer serves every line of this race. The finally block releases it
			// even if formatting throws.
			ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
			try {
				//civic
				for ( int j = 0; j < selfData.CurrentCivicActions.Count; j++ ) {
					RaceAction action = selfData.CurrentCivicActions[j];

					string turnsString;
					// Actions that never progress show "?". Otherwise the format "0" shows the
					// remaining months as a whole number.
					if ( action.TypeData.NeverProgresses )
						turnsString = "?";
					else
						turnsString = action.RemainingMonths.ToString( "0" );

					if ( action.TargetNode != null )
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineCivic_WithTarget" ), action.GetFormattedName(),
							turnsString, action.TargetNode.IndividualName ) );
					else
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineCivic" ), action.GetFormattedName(),
							turnsString ) );
					// Each line starts with the race's color hex and name. The buffer is cleared
					// afterwards so the next line does not carry this text.
					TextLine line = new TextLine( selfData.TypeData.ColorHex + selfData.TypeData.Name + ": " + buffer.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 14, ColorMath.White, 800 );
					this.RaceButtons.AddItem( line ); 
					buffer.Clear();
				}

				//military
				for ( int j = 0; j < selfData.CurrentMilitaryActions.Count; j++ ) {
					RaceAction action = selfData.CurrentMilitaryActions[j];

					string turnsString;
					if ( action.TypeData.NeverProgresses )
						turnsString = "?";
					else
						turnsString = action.RemainingMonths.ToString( "0" );

					if ( action.TargetNode != null )
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineMil_WithTarget" ), action.GetFormattedName(),
							turnsString, action.TargetNode.IndividualName ) );
					else
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineMil" ), action.GetFormattedName(),
							turnsString ) );
					TextLine line = new TextLine( selfData.TypeData.ColorHex + selfData.TypeData.Name + ": " + buffer.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 14, ColorMath.White, 800 );
					this.RaceButtons.AddItem( line ); 
					buffer.Clear();
				}

				//special
				for ( int j = 0; j < selfData.CurrentSpecialActions.Count; j++ ) {
					RaceAction action = selfData.CurrentSpecialActions[j];

					string turnsString;
					if ( action.TypeData.NeverProgresses )
						turnsString = "?";
					else
						turnsString = action.RemainingMonths.ToString( "0" );
					
					if ( action.TargetNode != null )
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineSpecial_WithTarget" ), action.GetFormattedName(),
							turnsString, action.TargetNode.IndividualName ) );
					else
						buffer.Add( String.Format( Language.Current.GetValue( "RaceActionLineSpecial" ), action.GetFormattedName(),
							turnsString ) );
					TextLine line = new TextLine( selfData.TypeData.ColorHex + selfData.TypeData.Name + ": " + buffer.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 14, ColorMath.White, 800 );
					this.RaceButtons.AddItem( line ); 
					buffer.Clear();
				}

				//tech
				for(TechResearchCategory category = TechResearchCategory.Normal; category < TechResearchCategory.Length; category++) {
					TechType tech = selfData.TechnologyCurrentlyBeingResearched[category];
					if ( tech == TechType.None )
						continue;

					float progressOn = selfData.ProgressTowardsCurrentTechnology[category];
					// Time left is months required minus progress, floored at zero. For example, 5
					// - 2.5 shows "2.5", and 3 - 3.4 clamps to 0 and shows "0".
					float turnsLeft = tech.GetData().MonthsRequiredForDispatchResearch - progressOn;
					if ( turnsLeft < 0 )
						turnsLeft = 0;
					string progressString = turnsLeft.ToString( "0.##" );
					buffer.Add( String.Format( Language.Current.GetValue( "RaceTechLine_" + category ), tech.GetData().Name,
						progressString ) );
					TextLine line = new TextLine( selfData.TypeData.ColorHex + selfData.TypeData.Name + ": " + buffer.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 14, ColorMath.White, 800 );
					this.RaceButtons.AddItem( line ); 
					buffer.Clear();
				}
			} finally {
				ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
			}
		}
	}

	/// <summary>
	/// Lets outside code force an immediate rebuild rather than waiting for the next pre-render.
	/// </summary>
	public void HandleNotificationOfChangeFromAbilityProcessing() {
		this.PopulateData();
	}

	/// <summary>
	/// Only the Cancel binding is consumed, and it closes the window. Every other binding returns
	/// false.
	/// </summary>
	protected override bool CustomHandleKeyboard( KeyBind Bind ) {
		switch ( Bind ) {
			case KeyBind.Cancel:
				this.Close();
				return true;
		}
		return false;
	}
}
