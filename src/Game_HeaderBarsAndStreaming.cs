/*
 * Draws and updates the game's per-frame screen state. It draws two header bars: on the solar map
 * it shows the first two quests, and in combat it shows the objectives. Each bar gets a mouse zone
 * that lasts one frame and opens accept, reject or details popups. Non-sim animations, effect
 * lists and the cross-chunk effect queue advance here, images stream in under a per-frame start
 * budget, and music and ambient tracks are chosen and played. State is shared between methods:
 * UpdateNonFixedAnimations clears hasUpdatedCrossChunkEffects so UpdateCrossChunkEffects runs once
 * per cycle, QueueAmbientTrack fills QueuedAmbientTracks for UpdateStreaming to drain, and
 * LoadingImageCount from UpdateStreaming steers the next cross-chunk update.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Lidgren.Network;
using Ionic.Zip;
using Steamworks;
using UnityEngine;

//Implementation of the Unity game interface. There are some UI file loading and settings elements in here as well, however!
public partial class Game {
	/// <summary>
	/// Shows the first quest in CurrentQuests as the active line and the second, if any, as a
	/// queued line, centred in a box at the top of the screen.
	/// </summary>
	public void RenderSolarMapQuestHeaderBar( UnityRenderer R )
	{
		// Reset before the early returns, so that during combat or with no quests MaxLastSolarMapY
		// reports that nothing occupies the top of the map.
		this.MaxLastSolarMapY = 0;
		if ( World.Instance.CurrentCombat != null )
			return;

		if ( World.Instance.CurrentQuests.Count <= 0 )
			return;

		// The right bound starts at the full width and is pulled left to the left edge of any
		// sidebar that will draw next frame and starts further left.
		int xStartPadding = 0;
		int xEndPadding = Instance.ActualWidth;
		if ( NotificationSidebar.Instance.ShouldBeDrawnNextGUIFrame && NotificationSidebar.Instance.windowBoxBounds.xMin < xEndPadding )
			xEndPadding = Mathf.RoundToInt( NotificationSidebar.Instance.windowBoxBounds.xMin );
		if ( AdvancedNodeDetailsSidebar.Instance.ShouldBeDrawnNextGUIFrame && AdvancedNodeDetailsSidebar.Instance.windowBoxBounds.xMin < xEndPadding )
			xEndPadding = Mathf.RoundToInt( AdvancedNodeDetailsSidebar.Instance.windowBoxBounds.xMin );

		// Keeps 60 pixels free for wrapping; with a 1920 wide screen and no sidebars the text
		// wraps at 1860.
		int inMaxWidth = xEndPadding - xStartPadding - 60;

		// The remaining time goes from solar months to seconds, truncated to int, then to an
		// hours-and-minutes string.
		string active = string.Format( Language.Current.GetValue("QuestTypeOption1"), World.Instance.CurrentQuests[0].GetQuestName(), Configuration.ToHoursAndMinutesString( (int)Configuration.GetSecondsForSolarMonths( World.Instance.CurrentQuests[0].SolarMonthsRemainingForQuest )) );
		string queued = "";
		if ( World.Instance.CurrentQuests.Count > 1 )
			queued = string.Format(Language.Current.GetValue("QuestTypeOption2"), World.Instance.CurrentQuests[1].GetQuestName(), Configuration.ToHoursAndMinutesString( (int)Configuration.GetSecondsForSolarMonths( World.Instance.CurrentQuests[1].SolarMonthsRemainingForQuest )) );
		
		// The text is passed by ref, so it may come back with line breaks inserted; 8 pixels of
		// padding are added to the measured height.
		ZenmevelSize activeSize = R.MeasureAndWordWrapSpriteText( ref active, inMaxWidth, BitmapFontType.UnispaceGlow, 14f );
		activeSize.Height += 8;

		// With a single quest the queued size stays zero, so only the active line sets the box's
		// width and height.
		ZenmevelSize queuedSize = ZenmevelSize.ZeroZeroInstance;
		if ( queued.Length > 0 )
		{
			queuedSize = R.MeasureAndWordWrapSpriteText( ref queued, inMaxWidth, BitmapFontType.UnispaceGlow, 14f );
			queuedSize.Height += 8;
		}

		// The box is as wide as the wider of the two lines.
		int maxWidthEither = activeSize.Width > queuedSize.Width ? activeSize.Width : queuedSize.Width;
			
		// Centres the box, then pushes it left if it would cross the right bound; e.g. width 1920
		// and text 400 give 30 + 760 = 790, but with a bound of 1100 the box moves to 1100 - 400 -
		// 20 = 680.
		int headerBoxX = xStartPadding + 30 + (Instance.ActualWidth - maxWidthEither) / 2;
		if ( headerBoxX + maxWidthEither + 20 > xEndPadding )
			headerBoxX = xEndPadding - maxWidthEither - 20;

		int headerBoxCenterX = headerBoxX + maxWidthEither / 2;

		ZenmevelRectangle headerBox;
		headerBox.X = headerBoxX;
		headerBox.Y = 0;
		headerBox.Width = maxWidthEither;
		headerBox.Height = activeSize.Height + queuedSize.Height + 20;

		// The solar map reads this as the lowest Y the header covers, ten pixels below the box's
		// bottom.
		this.MaxLastSolarMapY = headerBox.Bottom + 10;

		// The background has three slices: a left cap starting 20 pixels left of the box, a centre
		// stretched to Width - 38 after a 32 pixel step, then a right cap. Being 128 tall and
		// placed 127 above the box's bottom, they run off the top of the screen.
		int drawX = headerBox.X - 20;

		int bottomOfBottomBack = headerBox.Bottom - 127;

		int middleWidth = headerBox.Width - 38;

		R.DrawImage( Game.imgObjective_Left, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_MetamapQuests );
		drawX += 32;
		R.DrawImage( Game.imgObjective_Center, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, false, false, 0, 0, middleWidth, 128, true, UVUseType.ExtendedStretched, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_MetamapQuests );
		drawX += middleWidth;
		R.DrawImage( Game.imgObjective_Right, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_MetamapQuests );


		// Each line is centred on the box's centre, not its left edge.
		int activeX = headerBoxCenterX - activeSize.Width / 2;
		R.DrawSpriteText( active, activeX, headerBox.Y + 4, 14, ColorMath.White, BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.PreGUI_MetamapQuests );
		
		// Both tooltips anchor at the box's left, 20 pixels above its bottom; these are captured
		// here for use inside the delegates.
		int tooltipX = headerBox.X;
		int tooltipY = headerBox.Bottom - 20;
		// The delegate rechecks combat, the quest count and observer mode on every call, because
		// the world can change after the zone is added; it returns false when it does nothing.
		this.AddMouseZone_ThisFrameOnly( ZenmevelRectangle.Create( activeX, headerBox.Y, activeSize.Width, activeSize.Height ), delegate ( ZenmevelMouseInput input )
		{
			if (World.Instance.CurrentCombat != null) return false;
			
			if ( World.Instance.CurrentQuests.Count <= 0 ) return false;

			if (World.Instance.EnabledConducts.Contains(ConductType.ObserverMode)) return false;

			ZenmevelGUIManager.Instance.AddLineToNextTooltip(World.Instance.CurrentQuests[0].GetQuestName().ToUpper() + "\n\n" + World.Instance.CurrentQuests[0].GetQuestDescription(), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.TopLeftAlign, 850);
			// On the first unhandled left press, a three-button popup opens: OK starts combat from
			// the quest, the middle callback is null, and Reject opens a second confirmation.
			if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
			{
				TriConfirmPopup.Instance.Show( Language.Current.GetValue("AcceptThisQuest"), Language.Current.GetValue("AcceptThisQuest_Start") + "\n\n" + World.Instance.CurrentQuests[0].GetQuestName() + "\n" + World.Instance.CurrentQuests[0].GetQuestDescription(), delegate ( bool notUsed )
				    {
					// Each callback checks the count again, because quests can be removed while
					// the popup is open.
					if ( World.Instance.CurrentQuests.Count <= 0 )
						return;

					World.Instance.CurrentQuests[0].StartCombatFromQuest();
				}, null, delegate ( bool notUsed )
				{
					if ( World.Instance.CurrentQuests.Count <= 0 )
						return;

					ConfirmPopup.Instance.Show( Language.Current.GetValue("RejectThisQuest"), Language.Current.GetValue("RejectThisQuest_Start") + "\n\n" + World.Instance.CurrentQuests[0].GetQuestName() + "\n" + World.Instance.CurrentQuests[0].GetQuestDescription(), delegate ( bool notUsed2 )
					{
						if ( World.Instance.CurrentQuests.Count <= 0 )
							return;

						// The rejected quest gets its failure logic with the Rejected end type and
						// is then removed, so the queued quest moves up to index 0.
						World.Instance.CurrentQuests[0].DoExpiredOrFailedLogic( false, QuestEndType.Rejected );
						World.Instance.CurrentQuests.RemoveAt( 0 );
					}, null );
				}, Language.Current.GetValue("QuestOK"), Language.Current.GetValue("QuestCancel"), Language.Current.GetValue("QuestReject") );
			}
			
			return true;
		} );

		if ( queued.Length > 0 )
		{
			// The queued line sits below the active line's padded height, plus 2 pixels, and its
			// text is lowered a further 4 pixels like the active line.
			int queuedX = headerBoxCenterX - queuedSize.Width / 2;
			int queuedY = headerBox.Y + activeSize.Height + 2;
			R.DrawSpriteText( queued, queuedX, queuedY + 4, 14, ColorMath.White, BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.PreGUI_MetamapQuests );

			// Same handling as the active line, but for index 1, so every guard needs more than
			// one quest.
			this.AddMouseZone_ThisFrameOnly( ZenmevelRectangle.Create( queuedX, queuedY, queuedSize.Width, queuedSize.Height ), delegate( ZenmevelMouseInput input )
			{
				if (World.Instance.CurrentCombat != null) return false;

				if ( World.Instance.CurrentQuests.Count <= 1 ) return false;

				if (World.Instance.EnabledConducts.Contains(ConductType.ObserverMode)) return false;

				ZenmevelGUIManager.Instance.AddLineToNextTooltip(World.Instance.CurrentQuests[1].GetQuestName().ToUpper() + "\n\n" + World.Instance.CurrentQuests[1].GetQuestDescription(), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.TopLeftAlign, 850);
				if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
				{
					TriConfirmPopup.Instance.Show( Language.Current.GetValue("AcceptThisQuest"), Language.Current.GetValue("AcceptThisQuest_Start") + "\n\n" + World.Instance.CurrentQuests[1].GetQuestName() + "\n" + World.Instance.CurrentQuests[1].GetQuestDescription(), delegate ( bool notUsed )
				{
					if ( World.Instance.CurrentQuests.Count <= 1 )
						return;

					World.Instance.CurrentQuests[1].StartCombatFromQuest();
				}, null, delegate ( bool notUsed )
				{
					if ( World.Instance.CurrentQuests.Count <= 1 )
						return;

					ConfirmPopup.Instance.Show( Language.Current.GetValue("RejectThisQuest"), Language.Current.GetValue("RejectThisQuest_Start") + "\n\n" + World.Instance.CurrentQuests[1].GetQuestName() + "\n" + World.Instance.CurrentQuests[1].GetQuestDescription(), delegate ( bool notUsed2 )
					{
						if ( World.Instance.CurrentQuests.Count <= 1 )
							return;

						World.Instance.CurrentQuests[1].DoExpiredOrFailedLogic( false, QuestEndType.Rejected );
						// Removing index 1 leaves the active quest where it is.
						World.Instance.CurrentQuests.RemoveAt( 1 );
					}, null );
				}, Language.Current.GetValue("QuestOK"), Language.Current.GetValue("QuestCancel"), Language.Current.GetValue("QuestReject") );
				}
				return true;
			} );
		}
	}


	/// <summary>
	/// Draws only in combat, and only once the last player health plate and minimap draws both had
	/// positive width, since the bar is fitted between them.
	/// </summary>
	public void RenderCombatObjectivesHeaderBar( UnityRenderer R )
	{
		if ( World.Instance.CurrentCombat == null )
			return;

		if ( Instance.BoundsOfLastPlayerHealthPlateDraw.Width <= 0 ||
			  !(Instance.BoundOfLastMinimapDraw.Width > 0) )
			return;

		string text = World.Instance.CurrentCombat.GetBriefObjectivesString();
		int sheathDuration = World.Instance.CurrentCombat.GetDurationOfEffect( CombatModifierEffectType.ProtectiveSheath );
		if ( sheathDuration > 0 )
		{
			// The newline is added only when brief objectives exist, so a sheath-only bar has no
			// blank first line.
			if ( text != "" ) text += "\n";
			text += string.Format( Language.Current.GetValue("ProtectiveSheathVisualCue"), sheathDuration );
		}

		// With no text there is no box and no mouse zone this frame.
		if ( text == "" )
			return;

	    // The bar starts at a fixed left edge of 265.
	    int inMinX = 265; //Let's pretend that we ALWAYS cover up the starmap combat log

		//regardless of whether the combat log is actually %inMinX% wide, the combat HUD elements start at that
		//same position, so we want to line this up underneath them. So we ALWAYS assume a combat log of that width

        int inStartX = inMinX;


		// The bar spans from the fixed start to the minimap's left edge minus 60; a minimap at
		// 1600 gives a width of 1600 - 265 - 60 = 1275.
		int maxX = Instance.BoundOfLastMinimapDraw.Left;
		int maxWidth = maxX - inStartX - 60;

		text = text.ToUpper();
		ZenmevelSize textSize = R.MeasureAndWordWrapSpriteText( ref text, maxWidth, BitmapFontType.UnispaceGlow, 14f );

		// Centres the text in that span; text 500 wide in a 1275 span gives 265 + 30 + 387 = 682.
		int headerBoxX = inStartX + 30 + (maxWidth - textSize.Width) / 2;

		ZenmevelRectangle headerBox;
		headerBox.X = headerBoxX;
		headerBox.Y = 0;
		headerBox.Width = textSize.Width;
		// 18 pixels of padding below the text.
		headerBox.Height = textSize.Height + 18;

		// Uses the same three-slice background as the quest bar, on the combat objectives layer.
		int drawX = headerBox.X - 20;

		int bottomOfBottomBack = headerBox.Bottom - 127;

		int middleWidth = headerBox.Width - 38;

		R.DrawImage( Game.imgObjective_Left, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.Combat_ObjectivesHeaderBar );
		drawX += 32;
		R.DrawImage( Game.imgObjective_Center, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, false, false, 0, 0, middleWidth, 128, true, UVUseType.ExtendedStretched, DrawFrom.UpperLeftScreen, DrawLayer.Combat_ObjectivesHeaderBar );
		drawX += middleWidth;
		R.DrawImage( Game.imgObjective_Right, drawX, bottomOfBottomBack, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.Combat_ObjectivesHeaderBar );

		// The whole box is the click zone; a left press shows the full objectives in a popup,
		// unless that text is empty. The delegate returns true whenever combat is active.
		this.AddMouseZone_ThisFrameOnly( headerBox, delegate ( ZenmevelMouseInput input )
		{
			if ( World.Instance.CurrentCombat == null )
				return false;

			if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
			{
				string fullObjectives = World.Instance.CurrentCombat.GetFullObjectivesString();
				if ( fullObjectives != "" )
					Popup.Instance.Show( Language.Current.GetValue("CombatObjectives_Header"), fullObjectives, false, OptOutType.None );
			}
			return true;
		} );

		// The text is drawn at the box's top-left corner, after the mouse zone has been added.
		R.DrawSpriteText( text, headerBox.X, headerBox.Y, 14, ColorMath.White, BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.Combat_ObjectivesHeaderBar );
	}

	/// <summary>
	/// True when the mouse is over the notification sidebar's buttons (checked with an extra
	/// argument of 10), or inside any blocking zone added this frame.
	/// </summary>
	public bool GetIsMouseBlocked()
	{
		if ( ZenmevelMouseInput.Instance.WindowIAmInside == NotificationSidebar.Instance &&
			 ZenmevelMouseInput.Instance.ScreenPoint.GetIsInRect( NotificationSidebar.Instance.buttons.lastAdjustedScreenBounds, 10 ) )
			return true; //yes, this is blocked!


		// A linear scan where the first hit returns; with no zones it falls through to false.
		for ( int i = 0; i < this.MouseBlockingZones_ThisFrameOnly.Count; i++ )
		{
			if ( this.MouseBlockingZones_ThisFrameOnly[i].ScreenRectangle.ContainsPoint( ZenmevelMouseInput.Instance.ScreenPoint ) )
				return true;
		}

		//nothing is blocking it, so it's fine
		return false;
	}
	
	/// <summary>
	/// Spawns each on-death non-sim effect of the pattern at Location; None spawns nothing. A fresh
	/// zero delay is passed to each profile, so one call cannot shift the next.
	/// </summary>
	public void DoSimpleMetamapParticle( ParticlePattern particlePattern, ZenmevelPoint Location, bool UseEffectiveDeltaTime )
	{
		if ( particlePattern == ParticlePattern.None )
			return;
		ParticlePatternData data = ParticlePatternData.Lookup[(int)particlePattern];
		for ( int i = 0; i < data.OnDeathNonSimEffectSpawningProfiles.Count; i++ )
		{
			NonSimEffectSpawningProfile profile = data.OnDeathNonSimEffectSpawningProfiles[i];
			float delay = 0f;
			profile.CreateEffect( null, Location, 0f, 0f, ref delay, false, false, 0f,
				Instance.GameDeltaTime );
		}
	}

	/// <summary>
	/// Drops the request when voice (for voice tracks) or sound (for other tracks) is disabled.
	/// ClearPastAmbientTracks empties the queue, and the playing track is destroyed only when
	/// ClearCurrentAmbientTrack is also true.
	/// </summary>
	public void QueueAmbientTrack( string PartialFilename, bool ClearPastAmbientTracks, bool ClearCurrentAmbientTrack, bool IsVoice )
	{
		if ( IsVoice )
		{
			if ( this.GameSettings.DisableVoice )
				return;
		}
		else
		{
			if ( this.GameSettings.DisableSound )
				return;
		}

		if ( ClearPastAmbientTracks == true )
		{
			this.QueuedAmbientTracks.Clear();

			if ( this.currentAmbientTrack != null && ClearCurrentAmbientTrack )
			{
				this.currentAmbientTrack.Destroy();
				this.currentAmbientTrack = null;
			}
		}

		// Each entry is stamped with the current SolarMonths, so UpdateStreaming can discard
		// entries queued more than 20 months ago.
		this.QueuedAmbientTracks.Add( RefPair<double,string>.Create( World.Instance.SolarMonths, PartialFilename ) );
	}

	public void PlayVoiceTrack( bool ClearPastTracks, bool ClearCurrentTrack, string TrackName )
	{
		// Voice tracks are ambient tracks whose path is prefixed with "Voice/".
		this.QueueAmbientTrack( "Voice/" + TrackName, ClearPastTracks, ClearCurrentTrack, true );
	}
	public void PlayRandomVoiceTrack( bool ClearPastTracks, bool ClearCurrentTrack, params string[] TrackNames )
	{
		if ( TrackNames == null || TrackNames.Length == 0 )
			return;

		// Random.Next's upper bound is exclusive, so every index from 0 to Length - 1 can be
		// picked; a null or empty array queues nothing.
		this.QueueAmbientTrack( "Voice/" + TrackNames[ Configuration.FrivolousRandom.Next( 0, TrackNames.Length ) ], ClearPastTracks, ClearCurrentTrack, true );
	}
	
	/// <summary>
	/// Runs per-frame updates that do not depend on the fixed simulation step, and ends with the
	/// single cross-chunk effect update for this cycle.
	/// </summary>
	public void UpdateNonFixedAnimations()
	{
		ZenmevelGUIManager.Instance.UpdateNonSim();
		NonWindowFadeDisplayTypeData.UpdateAllNonSim();
		if ( !Instance.GameSettings.ReduceVisualStimulation ) Circle.UpdateCircleRotationNonSim();

		// Clearing the flag lets the UpdateCrossChunkEffects call further down actually run this
		// cycle.
		this.hasUpdatedCrossChunkEffects = false;

		if ( Game.animSpyDroneRange != null )
		{
			// With reduced stimulation the spy drone range image is frozen on frame 13 instead of
			// animating.
			if ( Instance.GameSettings.ReduceVisualStimulation )
				Game.animSpyDroneRange.Image = Game.animSpyDroneRange.Images[13];
			else
				Game.animSpyDroneRange.UpdateNonSim(Instance.GameDeltaTime);
		}
		if ( Instance.RunStatus == RunStatus.GameStart )
		{
			// The title image pans between ±(2048 - screen width) / 2 and reverses at each end; a
			// 1920 wide screen gives ±64, moving at half a unit per unit of game delta time.
			int imageDrawOffset = ( 2048 - Game.GetScreenWidth() ) >> 1;
			if ( Game.MainMenuImageIsMovingLeft )
			{
				Game.MainMenuImageOffset -= World.Instance.GetGameDeltaTime( false ) * 0.5f;
				if ( Game.MainMenuImageOffset <= -imageDrawOffset )
				{
					Game.MainMenuImageOffset = -imageDrawOffset;
					Game.MainMenuImageIsMovingLeft = false;
				}
			}
			else
			{
				Game.MainMenuImageOffset += World.Instance.GetGameDeltaTime( false ) * 0.5f;
				if ( Game.MainMenuImageOffset >= imageDrawOffset )
				{
					Game.MainMenuImageOffset = imageDrawOffset;
					Game.MainMenuImageIsMovingLeft = true;
				}
			}
		}

		NonSimFloatingText floatingText;
		// Removing during a forward loop needs the i-- so the next entry is not skipped; floating
		// texts advance even while the simulation is paused.
		for ( int i = 0; i < this.NonSimFloatingTexts.Count; i++ )
		{
			floatingText = this.NonSimFloatingTexts[i];
			if ( !floatingText.UpdateNonSim() )
			{
				this.NonSimFloatingTexts.RemoveAt( i );
				i--;
				continue;
			}
		}

		
		// The three effect layers and debris advance only while unpaused, using a delta time that
		// takes the simulation into account.
		if ( !World.Instance.IsSimulationPaused )
		{
			float effectiveGameDeltaTime = World.Instance.GetGameDeltaTime( true, true ); //please do consider the sim in how this is determined, if we got here!
			NonSimEffect nonSimEffect;

			NonSimLargeDebris nonSimLargeDebris;
			
			for ( int i = 0; i < this.NonSimEffectsBackground.Count; i++ )
			{
				nonSimEffect = this.NonSimEffectsBackground[i];
				if ( !nonSimEffect.UpdateNonSim(effectiveGameDeltaTime) )
				{
					this.NonSimEffectsBackground.RemoveAt( i );
					i--;
					continue;
				}
			}

			for ( int i = 0; i < this.NonSimEffectsPreCentral.Count; i++ )
			{
				nonSimEffect = this.NonSimEffectsPreCentral[i];
				if ( !nonSimEffect.UpdateNonSim(effectiveGameDeltaTime) )
				{
					this.NonSimEffectsPreCentral.RemoveAt( i );
					i--;
					continue;
				}
			}

			for ( int i = 0; i < this.NonSimEffectsPreForeground.Count; i++ )
			{
				nonSimEffect = this.NonSimEffectsPreForeground[i];
				if ( !nonSimEffect.UpdateNonSim(effectiveGameDeltaTime) )
				{
					this.NonSimEffectsPreForeground.RemoveAt( i );
					i--;
					continue;
				}
			}

			// Debris is removed when its time to live runs out, not by a return value.
			for ( int i = 0; i < this.NonSimDebris.Count; i++ )
			{
				nonSimLargeDebris = this.NonSimDebris[i];
				nonSimLargeDebris.UpdateNonSim( effectiveGameDeltaTime );
				if ( nonSimLargeDebris.RemainingTimeToLive <= 0 )
				{
					this.NonSimDebris.RemoveAt( i );
					i--;
					continue;
				}
			}
		}

		//must be first! otherwise the loading window shake will be jittery!
		//This is actually probably the big reason why the loading shake appears so smoothly normally

		if ( LoadingWindow.Instance.WouldBeShownIfNotBlocked )
		{
			// While the loading window would be shown, cross-chunk effects run in fade-out mode,
			// and machine steps, the cycle counter and the diffuse updates are skipped.
			this.UpdateCrossChunkEffects(true);
			CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect(); //make sure to do it for code OTHER than the GameUnityLink, which is drawing the loading window!
		}
		else
		{
			// Here cross-chunk effects also run in fade-out mode while any image is loading, using
			// LoadingImageCount from the last UpdateStreaming.
			World.Instance.ProcessNonSimStepOsOnAllMachines(); //Don't do this for the loading window!

			//Force this to be freaky fast if we are loading!
			if ( LoadingImageCount > 0 )
				this.UpdateCrossChunkEffects(true);
			else
				this.UpdateCrossChunkEffects(false);

			CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect(); //make sure to do it for code OTHER than the GameUnityLink, which is drawing the loading window!

			// The counter wraps to 0 once it passes 200,000,000, staying far below int.MaxValue.
			this.CurrentNonSimCycle++;
			if ( this.CurrentNonSimCycle > 200000000 )
				this.CurrentNonSimCycle = 0;

			this.LowHealthDiffuse.Update();
			this.FadeInAndOutDiffuse.Update();
		}
	}

	/// <summary>
	/// Sizes come straight from Unity's Screen.
	/// </summary>
	public static int GetScreenWidth()
	{
		return Screen.width;
	}
	public static int GetScreenHeight()
	{
		return Screen.height;
	}

	/// <summary>
	/// Runs once until UpdateNonFixedAnimations clears the flag. Static state always updates, but
	/// only the head of the queue is processed. When fade-out is required or assets are pending, a
	/// head that is not fading out is left untouched.
	/// </summary>
	public void UpdateCrossChunkEffects(bool MustBeFadingOut)
	{
		if ( this.hasUpdatedCrossChunkEffects )
			return;

		this.hasUpdatedCrossChunkEffects = true;

		CrossChunkEffect.UpdateStaticNonSim();
		if ( this.QueuedCrossChunkEffects.Count > 0 )
		{
			CrossChunkEffect cce = this.QueuedCrossChunkEffects[0];
			if ( ( MustBeFadingOut ||
				   this.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw ) &&
				 !cce.IsFadingOut )
				return; //make it freaking skip ahead

			// A head whose update returns true is dequeued, so the next effect starts on a later
			// call.
			if ( cce.UpdateNonSim() )
				this.QueuedCrossChunkEffects.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// Each frame allows up to 240 image loads, counting loads already running; none may start
	/// during a cross-chunk exit. Afterwards, music and ambient playback are managed.
	/// </summary>
	public void UpdateStreaming()
	{
		ZenmevelAsyncFile.PerFrame();
		int desiredHighPriorityItems = 0;
		int currentHighPriorityItems = 0;
		int totalItemsToStartLoadingNow = 240;
		if ( Instance.IsCrossChunkEffectExit )
			totalItemsToStartLoadingNow = 0; //to make it fade the fastest

		this.LoadingImageCount = 0;

		// The first pass counts every high-priority image, counts loading images against the
		// budget, and counts high-priority images not yet loading; e.g. 10 loading gives 230 new
		// starts.
		if ( GameImage.LoadingGameImages.Count > 0 && !this.IsCrossChunkEffectExit )
		{
			GameImage img;
			for ( int i = 0; i < GameImage.LoadingGameImages.Count; i++ )
			{
				img = GameImage.LoadingGameImages[i];
				if ( img.IsHighPriorityLoad )
					desiredHighPriorityItems++;
				if ( img.IsCurrentlyLoading )
				{
					this.LoadingImageCount++;
					totalItemsToStartLoadingNow--;
				}
				else
				{
					if ( img.IsHighPriorityLoad )
						currentHighPriorityItems++;
				}
			}

			// The second pass removes finished images and starts new ones. While high-priority
			// images are waiting, only those may start; once they have all started, images later
			// in the list may start too.
			for ( int i = 0; i < GameImage.LoadingGameImages.Count; i++ )
			{
				img = GameImage.LoadingGameImages[i];
				if ( img.IsCurrentlyLoading ||
					 img.CheckLoad() )
				{
					if ( img.CheckLoad() )
					{
						GameImage.LoadingGameImages.RemoveAt( i );
						i--;
						continue;
					}
				}
				else
				{
					if ( totalItemsToStartLoadingNow > 0 )
					{
						if ( currentHighPriorityItems <= 0 ||
							 img.IsHighPriorityLoad )
						{
							if ( img.StartLoading() )
							{
								totalItemsToStartLoadingNow--;
								this.LoadingImageCount++;
								if ( img.IsHighPriorityLoad )
									currentHighPriorityItems--;
							}
						}
					}
				}


				// Only reached when the entry was not removed above, so an image that both
				// finished and failed is removed once.
				if ( img.FailedToLoad || img.Data.IsNullFile )
				{
					GameImage.LoadingGameImages.RemoveAt( i );
					i--;
					continue;
				}
			}
		}
		// Holds all high-priority images seen this frame, loading or not; it is 0 when the list
		// was empty or skipped.
		this.LoadingHighPriorityItems = desiredHighPriorityItems;


		// Music and ambient tracks are handled only when a UI exists.
		if ( !Game.IsUILess )
		{
			//Check for needing to play music!
			if ( this.GameSettings.DisableMusic ||
				 MusicTypeData.Lookup == null )
			{
				if ( this.currentMusic != null )
				{
					this.currentMusic.Destroy();
					this.currentMusic = null;
				}
			}
			else
			{
				bool musicPaused = false;
				// A narrative page's music wins first, then the title theme at game start;
				// otherwise the campaign result or location decides.
				if ( World.Instance.QueuedNarrativePages.Count > 0 )
				{
					this.currentMusicTypeData = World.Instance.QueuedNarrativePages[0].Music;
				}
				else if ( this.RunStatus == RunStatus.GameStart )
				{
					this.currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.TitleTheme];
				}
				else
				{
					MusicType musicType = MusicType.None;
					switch ( World.Instance.ConclusionType )
					{
						case CampaignConclusionType.Won:
							musicType = MusicType.VictoryEntireGame;
							break;
						case CampaignConclusionType.Lost:
							musicType = MusicType.DefeatEntireGame;
							break;
						default:
						{
							// In non-sim combat a won battle plays battle victory, a lost one
							// plays the whole-game defeat music, and otherwise the scenario's own
							// music plays.
							if ( World.Instance.GetIsInNonSimulationCombat() )
							{
								switch ( World.Instance.CurrentCombat.GetCombatConclusion() )
								{
									case ContractConclusionType.Won:
										musicType = MusicType.VictoryBattle;
										break;
									case ContractConclusionType.Lost:
										musicType = MusicType.DefeatEntireGame;
										break;
									default:
										musicType = World.Instance.CurrentCombat.Scenario.GetData().Music;
										break;
								}
							}
							else
							{
								// Outside combat, the docked node, or else the nearest dockable
								// node, decides the music. With no match the type stays None and
								// the previous music data is kept.
								MetaMapNode node = World.Instance.GetHomeFleetDockedNode( false, false );
								if ( node == null )
									node = World.Instance.GetHomeFleetNearestDockableNode();

								if ( node != null && node.TypeData.IsMajorDockableNode )
									musicType = node.Owner.MusicType;
								else if ( node != null && node.TypeData.IsMarketDockable )
									musicType = MusicType.BlackMarket;
								else if ( node != null && node.TypeData.IsDockableNode )
									musicType = MusicType.Outpost;
								else
									Instance.DebugText = "Error finding location for music. " + System.DateTime.Now;
							}
							break;
						}
					}
					// A type with an empty full list sets the data to null, which destroys the
					// current track below.
					if ( musicType != MusicType.None )
					{
						if ( MusicTypeData.Lookup[(int)musicType].MusicListFull.Count > 0 )
							this.currentMusicTypeData = MusicTypeData.Lookup[(int)musicType];
						else
							this.currentMusicTypeData = null;
					}
				}

				if ( System.DateTime.Now < MusicPausedUntil )
					musicPaused = true;

				//Otherwise at this point, it IS null
				if ( this.currentMusicTypeData != null )
				{
					// A finished track, or one of another type, is destroyed so a new one can
					// start.
					if ( this.currentMusic != null && ( this.currentMusic.HasFinishedPlaying || this.currentMusic.MusicType != this.currentMusicTypeData.Type ) )
					{
						this.currentMusic.Destroy();
						this.currentMusic = null;
					}
					if ( this.currentMusic == null && this.currentMusicTypeData.Type != MusicType.None )
					{
						//First, maybe start again
						if ( this.currentMusicTypeData.MusicListWorking.Count <= 0 )
						{
							this.currentMusicTypeData.MusicListWorking.AddRange( this.currentMusicTypeData.MusicListFull );
								if (this.currentMusicTypeData.MusicListWorking.Count > 0)
								{
									Configuration.Randomize( this.currentMusicTypeData.MusicListWorking,
									                         Configuration.PermanentRandom );
									Configuration.Randomize( this.currentMusicTypeData.MusicListWorking,
									                         Configuration.PermanentRandom );
									Configuration.Randomize( this.currentMusicTypeData.MusicListWorking,
									                         Configuration.PermanentRandom );
								}
						}
						//hope that that did something
						if ( this.currentMusicTypeData.MusicListWorking.Count > 0 )
						{
							string partialFilename = this.currentMusicTypeData.MusicListWorking[0];
							this.currentMusicTypeData.MusicListWorking.RemoveAt( 0 );
							// A new track is created only while in-progress WWW loads are under
							// the limit.
							if (Instance.inProgressWWWCount < Game.MAX_INPROGRESS_WWW)
								this.currentMusic = new GameMusic( partialFilename, this.currentMusicTypeData.Type, 0.20f, 0.005f );
						}
					}
					if ( this.currentMusic != null )
					{
						// Music plays only with no multi-stage process and no pause time pending;
						// otherwise it fades to a pause.
						if ( Instance.CurrentMultiStageProcess == MultiStageProcessType.None && !musicPaused )
							this.currentMusic.EnsurePlaying();
						else
							this.currentMusic.Pause( 0.20f );
					}
				}
				else
				{
					if ( this.currentMusic != null )
					{
						this.currentMusic.Destroy();
						this.currentMusic = null;
					}
				}
			}

			if ( ! this.GameSettings.DisableSound )
			{
				//check ambient tracks
				if ( this.QueuedAmbientTracks.Count > 0 )
				{
					RefPair<double, string> testRef = this.QueuedAmbientTracks[0];
					// A head entry queued more than 20 solar months ago is discarded, at most one
					// per frame.
					if ( World.Instance.SolarMonths - testRef.LeftItem > 20 )
					{
						//this was queued too long ago; skip it
						this.QueuedAmbientTracks.RemoveAt( 0 );
					}
				}

				// A queued track starts only when no ambient track is playing, after the same age
				// check.
				if ( this.QueuedAmbientTracks.Count > 0 && this.currentAmbientTrack == null )
				{
					//both seem ok, start up
					RefPair<double, string> testRef = this.QueuedAmbientTracks[0];
					this.QueuedAmbientTracks.RemoveAt( 0 );
					if ( World.Instance.SolarMonths - testRef.LeftItem > 20 )
					{
					}
					else
						this.currentAmbientTrack = new GameAmbientTrack( testRef.RightItem, 1f, 1f );
				}

				// Ambient tracks pause during multi-stage processes, and a completed track is
				// destroyed so the next queued one can start.
				if ( this.currentAmbientTrack != null )
				{
					if ( Instance.CurrentMultiStageProcess == MultiStageProcessType.None )
						this.currentAmbientTrack.EnsurePlaying();
					else
						this.currentAmbientTrack.Pause( 0.2f );

					if ( this.currentAmbientTrack.HasCompleted )
					{
						this.currentAmbientTrack.Destroy();
						this.currentAmbientTrack = null;
					}
				}
			}

		}

		// Runs after playback, so at game start or with sound disabled no ambient track or queue
		// survives the frame.
		if ( !Game.IsUILess )
		{
			if ( this.GameSettings.DisableSound || Instance.RunStatus == RunStatus.GameStart )
			{
				this.QueuedAmbientTracks.Clear();
				if ( this.currentAmbientTrack != null )
				{
					this.currentAmbientTrack.Destroy();
					this.currentAmbientTrack = null;
				}
			}
		}
	}

	/// <summary>
	/// Only AlwaysCompressed changes the texture, compressing it in high quality; every other type
	/// leaves it as loaded.
	/// </summary>
	public void SetGameImageCompression( CompressionType Type, Texture2D texture1 )
	{
		switch ( Type )
		{
			case CompressionType.AlwaysCompressed:
				texture1.Compress( true );
				break;
		}
	}

	/// <summary>
	/// Maps many shader types onto fewer final ones; additive types fall back to Normal when
	/// additive blending is disabled, and unknown values are reported and not drawn.
	/// </summary>
	public FinalShaderType GetFinalShaderType( ShaderType ShaderType )
	{
		switch ( ShaderType )
		{
			case ShaderType.NormalAffectsLighting:
			case ShaderType.NormalImmuneToDiffuseOffsets:
			case ShaderType.Normal:
				return FinalShaderType.Normal;
			case ShaderType.AdditiveAffectsLighting:
			case ShaderType.Additive:
				{
					if ( Instance.GameSettings.DisableAdditiveBlending )
						return FinalShaderType.Normal;
					return FinalShaderType.Additive;
				}
			case ShaderType.PartialBlend:
				return FinalShaderType.PartialBlend;
			case ShaderType.Multiplicative:
				return FinalShaderType.Multiplicative;
			case ShaderType.InverseAdditive:
				return FinalShaderType.InverseAdditive;
			case ShaderType.InverseAdditiveWithAlpha:
				return FinalShaderType.InverseAdditiveWithAlpha;
			case ShaderType.InverseSubtractive:
				return FinalShaderType.InverseSubtractive;
			case ShaderType.Experimental:
				return FinalShaderType.Experimental;
			case ShaderType.ExperimentalCutoff:
				return FinalShaderType.ExperimentalCutoff;
			case ShaderType.HSV:
				return FinalShaderType.HSV;
			case ShaderType.HSVAdditive:
				return FinalShaderType.HSVAdditive;
			case ShaderType.Invalid:
			case ShaderType.InvisibleAffectsLighting:
				return FinalShaderType.DontDrawAtAll;
			default:
				ZenmevelDebugging.TellTheDeveloper( "GetFinalShaderType: no switch definition for ShaderType: " + ShaderType );
				return FinalShaderType.DontDrawAtAll;
		}
	}

	/// <summary>
	/// Returns null while the image has no texture. Otherwise it gets the next material of the
	/// matching kind from DelayedRenderer, keyed by image id. DontDrawAtAll uses the normal
	/// materials, and only normal ones differ between immediate and delayed draws.
	/// </summary>
	public Material GetMaterial( GameImage Img, FinalShaderType ShaderType, bool IsForImmediateDraw )
	{
		Texture2D tex = Img.Texture;
		if ( tex == null )
			return null;
		int id = Img.id;
		switch ( ShaderType )
		{
			case FinalShaderType.Additive:
				return DelayedRenderer.GetNextMatAdditive(id, tex);
			case FinalShaderType.Experimental:
				return DelayedRenderer.GetNextMatExperimental(id, tex);
			case FinalShaderType.ExperimentalCutoff:
				return DelayedRenderer.GetNextMatExperimentalCutoff(id, tex);
			case FinalShaderType.InverseAdditive:
				return DelayedRenderer.GetNextMatInverseAdditive(id, tex);
			case FinalShaderType.InverseAdditiveWithAlpha:
				return DelayedRenderer.GetNextMatInverseAdditiveWithAlpha(id, tex);
			case FinalShaderType.InverseSubtractive:
				return DelayedRenderer.GetNextMatInverseSubtractive(id, tex);
			case FinalShaderType.Multiplicative:
				return DelayedRenderer.GetNextMatMultiplicative(id, tex);
			case FinalShaderType.HSV:
				return DelayedRenderer.GetNextMatHSV(id, tex);
			case FinalShaderType.HSVAdditive:
				return DelayedRenderer.GetNextMatHSVAdditive(id, tex);
			case FinalShaderType.DontDrawAtAll:
			case FinalShaderType.Normal:
				if ( IsForImmediateDraw )
					return DelayedRenderer.GetNextMatNormalImmediate(id, tex);
				return DelayedRenderer.GetNextMatNormalDelayed(id, tex);
			case FinalShaderType.PartialBlend:
				return DelayedRenderer.GetNextMatPartialBlend(id, tex);

			default:
			    // Values without a material getter throw instead of drawing with a wrong material.
			    throw new Exception( "ShaderType " + ShaderType + " not defined for GetMaterial!" );
		}


	}

	public void SetRunStatus( RunStatus Status )
	{
		this.RunStatus = Status;
	}
	
	//No networking
	public void PingHandling()
	{

	}


}
