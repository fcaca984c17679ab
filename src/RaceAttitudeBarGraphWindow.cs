/*
 * A singleton window that compares two races. The left selector picks a race, and the right
 * selector picks another race or the player, which is shown as RaceType.None. PopulateData
 * rebuilds both selector lists from the races that are still alive. It then fills the bar graph
 * with the left race's nonzero attitude factors toward the right race, or with its influence
 * factors when the right side is the player. Show and SubclassPreRender build the controls lazily
 * before use. DoNonGUIRenderStuff draws the close button, the header, the summary lines and two
 * half-screen backgrounds each frame.
 */
using UnityEngine;

public class RaceAttitudeBarGraphWindow : AbstractZenmevelWindow {
	private ZenmevelHorizontalBarGraph Graph;
	public ZenmevelCustomDrawButtons<RaceType> LeftSelect;
	public ZenmevelCustomDrawButtons<RaceType> RightSelect;
	public RaceType LeftRace = RaceType.None;
	public RaceType RightRace = RaceType.None;

	private RaceAttitudeBarGraphWindow() {
		this.AllowsDragging = false;
		this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
		this.OverrideBackgroundStyle = Game.defPanelTextWhite;
		this.ToolbarTextCharacterSize = 14f;
		this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
		this.ShouldDrawUnderlyingBox = false;
	}
	protected override void SubclassReinitializeForNewGame() {
	}
	protected override void SubclassInit() {
		// The Graph null check lets SubclassInit run more than once while building the controls
		// only the first time.
		if (this.Graph != null)
			return; //already been created

		BeginRow();
		// An empty label pads the row before the two selectors.
		AddLabel( 143, 10, "" );
		// Clicking the race that is already on the left swaps the two sides. Any other click makes
		// it the new left race and rebuilds the graph.
		LeftSelect = AddCustomDrawButtons<RaceType>(340, 64, 32, 32, null, delegate(RaceType ClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick) {
			if (LeftRace == ClickedItem) {
				SwapRaces();
			} else {
				LeftRace = ClickedItem;
				PopulateData(LeftRace, RightRace);
			}
		}, delegate(RaceType Item) {
			if (Item == RaceType.None) 
				ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RaceRelationsPlayerLine"), TooltipLinePriorityType.Normal);
			else
				ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.GetData().Name, TooltipLinePriorityType.Normal);
		}, delegate(RaceType Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha) {
			// The selection frame is drawn 8 pixels up and left of the 32x32 icon so it surrounds
			// it. The left list never receives None, so only race icons are drawn here.
			if (LeftRace == Item)
				R.DrawImage(Game.imgSelectedRaceIcon, ScreenDrawRect.X - 8, ScreenDrawRect.Y - 8, DrawFrom.UpperLeftScreen, DrawLayer);

			R.DrawImage(Item.GetData().Icon, ScreenDrawRect.X, ScreenDrawRect.Y, DrawFrom.UpperLeftScreen, DrawLayer);
		} );
		LeftSelect.BackgroundStyle = null;
		LeftSelect.NonHighlightedItemStyle = null;
		LeftSelect.SpacingBetweenColsX = 8;
		// Works like the left selector, but its list starts with RaceType.None, which stands for
		// the player.
		RightSelect = AddCustomDrawButtons<RaceType>(370, 64, 32, 32, null, delegate(RaceType ClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick) {
			if (RightRace == ClickedItem) {
				SwapRaces();
			} else {
				RightRace = ClickedItem;
				PopulateData(LeftRace, RightRace);
			}
		}, delegate(RaceType Item) {
			if (Item == RaceType.None) 
				ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("RaceRelationsPlayerLine"), TooltipLinePriorityType.Normal );
			else
				ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.GetData().Name, TooltipLinePriorityType.Normal);
		}, delegate(RaceType Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha) {
			if (RightRace == Item)
				R.DrawImage( Game.imgSelectedRaceIcon, ScreenDrawRect.X - 8, ScreenDrawRect.Y - 8, DrawFrom.UpperLeftScreen, DrawLayer );
			// None has no race data to supply an icon, so the player-owned image is used.
			if (Item == RaceType.None)
				R.DrawImage(Game.imgPlayerOwned, ScreenDrawRect.X, ScreenDrawRect.Y, DrawFrom.UpperLeftScreen, DrawLayer);
			else
				R.DrawImage(Item.GetData().Icon, ScreenDrawRect.X, ScreenDrawRect.Y, DrawFrom.UpperLeftScreen, DrawLayer);
		} );
		RightSelect.BackgroundStyle = null;
		RightSelect.NonHighlightedItemStyle = null;
		RightSelect.SpacingBetweenColsX = 8;
		EndRow();
		AddLabel(50, 50, "");
		Graph = AddHorizontalBarGraph(940,512);
		Graph.LabelAreaWidth = 490;
		Graph.SetItemMouseoverDelegate(delegate (BarGraphDataPoint Item) {
			// The Tag set in PopulateData decides which state value and description the tooltip
			// shows.
			if (Item == null || Item.Tag == null) return;

			if (Item.Tag is AttitudeFactorType) {
				AttitudeFactorType Type = (AttitudeFactorType)Item.Tag;

				string AttitudeText = AttitudeFactorTypeExtensionMethods.GetData(Type).GetRaceSpecificDescription(LeftRace);
					// Reads the left race's attitude toward the right race for this factor. "0.#"
					// keeps at most one decimal, so 2.46 shows as "2.5" and 3.0 as "3".
					ZenmevelGUIManager.Instance.AddLineToNextTooltip( AttitudeFactorTypeExtensionMethods.GetData(Type).Name + " (" + RaceTypeExtensionMethods.GetData(LeftRace).State.AttitudeFactors[RightRace][Type].ToString("0.#") + ")" + "\n\n" + AttitudeText, TooltipLinePriorityType.Normal );
			} else if (Item.Tag is InfluenceFactorType) {
				InfluenceFactorType Type = (InfluenceFactorType)Item.Tag;

				string InfluenceText = InfluenceFactorTypeExtensionMethods.GetData(Type).GetRaceSpecificDescription(LeftRace);
					// Influence factors belong to the left race alone, so no right race is needed
					// as a key.
					ZenmevelGUIManager.Instance.AddLineToNextTooltip( InfluenceFactorTypeExtensionMethods.GetData(Type).Name + " (" + RaceTypeExtensionMethods.GetData(LeftRace).State.InfluenceFactors[Type].ToString("0.#") + ")" + "\n\n" + InfluenceText, TooltipLinePriorityType.Normal );
			}

		});

		SetFromControls();

		this.CenterWindow();
	}

	public void SwapRaces() {
		// A swap is refused while either side is the player, because the left list has no player
		// entry.
		if ( LeftRace == RaceType.None || RightRace == RaceType.None ) return;
		RaceType buffer = RightRace;
		RightRace = LeftRace;
		LeftRace = buffer;
		PopulateData(LeftRace, RightRace);
	}

	public void Close() {
		this.ShouldBeDrawnNextGUIFrame = false;
		// After hiding, the window is reinitialized so the next opening starts fresh.
		ReinitializeForNewGame();
	}

	protected override bool SubclassPreRender() {
		// A random light starfield background is picked once, while the index is still negative.
		if ( this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null )
			this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next( 0, Game.LightStarfieldMenus.Length );

		// Lazy initialization. The second check skips centering when init still produced no
		// selectors.
		if ( !this.HasInitialized || LeftSelect == null )
			base.Init();
		if ( LeftSelect == null )
			return base.SubclassPreRender();

		CenterWindow();

		return base.SubclassPreRender();
	}

	public void Show(RaceType Race) {
		if ( !this.HasInitialized || LeftSelect == null )
			base.Init();
		if ( LeftSelect == null )
			return;

		// With no race given, Acutian is used as the left race. The right side always opens on the
		// player, so the influence graph shows first.
		if (Race == RaceType.None)
			PopulateData(RaceType.Acutian, RaceType.None);
		else
			PopulateData(Race, RaceType.None);
		this.ShouldBeDrawnNextGUIFrame = true;
	}

	private void PopulateData(RaceType Left, RaceType Right) {
		// Nothing can be filled before SubclassInit has created the controls.
		if (LeftSelect == null) return;

		LeftRace = Left;
		RightRace = Right;
		// Both lists are rebuilt on every call, so races that are no longer alive drop out. None
		// is added first so the player leads the right list.
		LeftSelect.ClearItems();
		RightSelect.ClearItems();

		RightSelect.AddItem(RaceType.None);
		World.Instance.DoForRacesMeeting(null, delegate(RaceState race) {
			if (!race.GetIsStillAlive(true)) return;
			LeftSelect.AddItem(race.TypeData.Type);
			RightSelect.AddItem(race.TypeData.Type);
		});
		Graph.ClearItems();

		// A real right race shows attitude factors; the player on the right shows influence
		// factors.
		if (Right != RaceType.None) {
			for (AttitudeFactorType Type = 0; Type < AttitudeFactorType.Length; Type++) {
				// Values are rounded, and a rounded zero is skipped. For example, 0.4 becomes 0
				// and is left out, while -2.6 becomes -3.
				int Amount = Mathf.RoundToInt(Left.GetData().State.AttitudeFactors[Right][Type]);
				if (Amount == 0)
					continue;

				BarGraphDataPoint Data = new BarGraphDataPoint();
				Data.Tag = Type;
				Data.Value = Amount;
				Data.Label = Type.GetData().Name;
				Data.LabelFontSize = 14f;
				// The factor type, not the sign of the value, picks the bar image and label
				// colour.
				if ( Type.GetData().IsNegative ) {
					Data.LineImage = Game.imgBarGraphNegative;
					Data.LabelFont = BitmapFontType.UnispaceGlowOrange;
				} else {
					Data.LineImage = Game.imgBarGraphPositive;
					Data.LabelFont = BitmapFontType.UnispaceGlow;
				}
				Graph.AddItem(Data);
			}
		} else {
			for (InfluenceFactorType Type = 0; Type < InfluenceFactorType.Length; Type++) {
				int Amount = Mathf.RoundToInt(Left.GetData().State.InfluenceFactors[Type]);
				if (Amount == 0)
					continue;

				BarGraphDataPoint Data = new BarGraphDataPoint();
				Data.Tag = Type;
				Data.Value = Amount;
				Data.Label = Type.GetData().Name;
				Data.LabelFont = BitmapFontType.UnispaceWhite;
				Data.LabelFontSize = 14f;
				if ( Type.GetData().IsNegative ) {
					Data.LineImage = Game.imgBarGraphNegative;
					Data.LabelFont = BitmapFontType.UnispaceGlowOrange;
				} else {
					Data.LineImage = Game.imgBarGraphPositive;
					Data.LabelFont = BitmapFontType.UnispaceGlow;
				}
				Graph.AddItem(Data);
			}
		}
	}

	protected override bool CustomHandleKeyboard(KeyBind Bind) {
		switch (Bind) {
			// Cancel hides this window and goes back to the race relations window. Returning true
			// marks the key as handled.
			case KeyBind.Cancel: {
				Close();
				RaceRelationsWindow.Instance.Show();
				return true;
			}
		}

		return false;
	}

	public void HandleMouseWheel(float Delta) {
		// Graph exists only after initialization, so scrolling is ignored until then.
		if ( !this.HasInitialized )
			return;

		Graph.HandleMouseWheel(Delta);
	}
	public override void DoNonGUIRenderStuff(UnityRenderer R) {
		if (!this.HasInitialized || LeftSelect == null)
			return;

		// The close button is placed from coordinates on a 1024x720 reference layout.
		ZenmevelPoint xyCloseButton = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
		Game.Instance.EnableStandardCloseButton(R, xyCloseButton.X, xyCloseButton.Y, delegate (ZenmevelMouseInput input) {
			Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
			// The first delegate handles a click on the close button itself.
			if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
				Close();
				return true;
			}
			return true;
		}, delegate (ZenmevelMouseInput input) {
			//this is to make the close button a little easier to click on.
			if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
				// A click farther than 512 px horizontally or 360 px vertically from the screen
				// centre closes the window. For example, at width 1920 the centre is 960, so a
				// click at x=300 is 660 px away and closes it.
				int DRect = System.Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
				if (DRect > 512) {
					Close();
					return true;
				}
				DRect = System.Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
				if (DRect > 360) {
					Close();
					return true;
				}
			}
			return true;
		});
		// Without a left race, or with the same race on both sides, only the close button is
		// drawn.
		if (LeftRace == RaceType.None || LeftRace == RightRace)
			return;

		ZenmevelPoint ornamentXY = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
		R.DrawSpriteTextAutosized(RightRace == RaceType.None ? string.Format(Language.Current.GetValue("Header_RaceRelationsVsYou"), LeftRace.GetData().ColorHex + LeftRace.GetData().NamePlural) : string.Format(Language.Current.GetValue("Header_RaceRelationsVsRace"), LeftRace.GetData().ColorHex + LeftRace.GetData().Name, RightRace.GetData().ColorHex + RightRace.GetData().NamePlural), ornamentXY.X, ornamentXY.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
		ZenmevelPoint LeftText = ZenmevelPoint.FromUnityVector2(new Vector2(LeftSelect.childBounds.x + windowBoxBounds.x, LeftSelect.childBounds.yMax + windowBoxBounds.y)); 
		ZenmevelPoint RightText = ZenmevelPoint.FromUnityVector2(new Vector2(RightSelect.childBounds.x + windowBoxBounds.x, RightSelect.childBounds.yMax + windowBoxBounds.y)); 
		// Nothing is drawn when both races lack state. When the right side is the player or lacks
		// state, only the left race's influence line is drawn. Otherwise both attitude lines are
		// drawn.
		if ( ( RightRace.GetData().State == null && LeftRace.GetData().State == null) ) {
			//do nothing
		} else if ( RightRace == RaceType.None || RightRace.GetData().State == null ) {
			// Betrayal-controlled races get no influence summary.
			if (!LeftRace.GetData().State.IsBetrayalControlledRace)
				R.DrawSpriteText(string.Format(Language.Current.GetValue("RaceAttitudeBarGraphSummary_Influence"), LeftRace.GetData().ColorHex + LeftRace.GetData().NamePlural, LeftRace.GetData().State.GetInfluenceString()), RightText.X, RightText.Y, 14f, ColorMath.White, LeftRace.GetData().State.Influence < 0f ? BitmapFontType.UnispaceGlowOrange : BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
		} else {
			// Two lines are drawn: the left race's attitude toward the right race under the left
			// selector, and the reverse under the right selector. Each line turns orange when its
			// attitude is below zero.
			R.DrawSpriteText(string.Format(Language.Current.GetValue("RaceAttitudeBarGraphSummary_AttitudeFirstLine"), LeftRace.GetData().ColorHex + LeftRace.GetData().Name, RightRace.GetData().ColorHex + RightRace.GetData().NamePlural, LeftRace.GetData().State.GetAttitudeString(RightRace)), LeftText.X, LeftText.Y, 14f, ColorMath.White, LeftRace.GetData().State.GetAttitude(RightRace) < 0f ? BitmapFontType.UnispaceGlowOrange : BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
			R.DrawSpriteText(string.Format(Language.Current.GetValue("RaceAttitudeBarGraphSummary_AttitudeSecondLine"), RightRace.GetData().ColorHex + RightRace.GetData().Name, LeftRace.GetData().ColorHex + LeftRace.GetData().NamePlural, RightRace.GetData().State.GetAttitudeString(LeftRace)), RightText.X, RightText.Y, 14f, ColorMath.White, RightRace.GetData().State.GetAttitude(LeftRace) < 0f ? BitmapFontType.UnispaceGlowOrange : BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
		}

		// Scale is the smaller of width/1920 and height/1080, capped at 1. For example, 1280x1024
		// gives 0.667 and 0.948, so 0.667 is used.
		float Scale = 1f;
		if ( Game.Instance.ActualWidth < 1920 ) {
			float CheckScale = Game.Instance.ActualWidth / 1920f;
			Scale = CheckScale;
		}
		if ( Game.Instance.ActualHeight < 1080 ) {
			float CheckScale = Game.Instance.ActualHeight / 1080f;
			if (CheckScale < Scale)
				Scale = CheckScale;
		}

		// left side
		GameImage img = LeftRace.GetData().HalfBackground == null ? Game.imgPlayerHalfBackground : LeftRace.GetData().HalfBackground;
		// The left half ends at the horizontal screen centre and is centred vertically using its
		// scaled half height. The player image stands in for a race without a half background.
		R.DrawImageScaled( img, Mathf.RoundToInt(Game.Instance.ActualWidth / 2 - img.SpriteWidth*Scale), Mathf.RoundToInt(Game.Instance.ActualHeight/2 - img.SpriteHalfHeight*Scale), ColorMath.White, ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_Otherbackgrounds );
		// right side
		GameImage img2 = RightRace == RaceType.None || RightRace.GetData().HalfBackground == null ? Game.imgPlayerHalfBackground : RightRace.GetData().HalfBackground;
		// The right half starts at the horizontal centre, so the two halves meet in the middle.
		R.DrawImageScaled( img2, Game.Instance.ActualWidth / 2, Mathf.RoundToInt(Game.Instance.ActualHeight/2 - img2.SpriteHalfHeight*Scale), ColorMath.White, ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_Otherbackgrounds );
	}

	/// <summary>
	/// With the constructor private, this shared instance is the only one.
	/// </summary>
	public static RaceAttitudeBarGraphWindow Instance = new RaceAttitudeBarGraphWindow();
}
