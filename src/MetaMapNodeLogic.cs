/*
 * Draws the overlay of figures that sits next to a dockable map node and builds the tooltips those
 * figures show. CheckForRenderOverlayData picks between a short critical row and full rows of
 * defence, attack and summary figures, stacking each row 22 units further down, and can add an RCI
 * bar row at the end. Tooltip text is built later by delegates stored in the figures: they ask
 * every node to tally attackers or defenders for this node and write the result to
 * Game.Instance.SolarMapTooltipTextForStandardAnchoring. Drawing must happen between
 * ApplyNoZoomTransform and ApplyZoomTransform, and each path that switches to the no-zoom
 * transform switches back before returning. The static figure list and loggingBuffer are shared,
 * so their contents are only valid until the next clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class MetaMapNode {

	private void CheckForRenderOverlayData( UnityRenderer R ) {
		if ( !this.TypeData.IsDockableNode ) return; //no render at all on these!
		ZenmevelPoint centerPoint = this.Bounds.CalculateCenterPoint();
		
		// The anchor is moved along Y by the node's effective radius plus 10, so the figures clear
		// the node itself; for example, a radius of 40 shifts it by 50 before it is converted to
		// screen space.
		centerPoint.Y +=  this.GetEffectiveRadius() + 10;
		ZenmevelPoint screenPoint = Game.Instance.PointToCursor( centerPoint );

		bool shouldRenderFigures;
		// The order of these tests matters: the display switch is checked first, so a spacefaring
		// owner with extra-solar data hidden gets only the critical row even on a major or
		// player-owned node. An owner that is not yet spacefaring always falls through to the
		// other tests.
		if ( !Game.Instance.DisplayingExtraSolarMapData && Owner.State.IsSpacefaring ) shouldRenderFigures = false; // if all the displays are turned off, we just show the critical data
		else if ( this.TypeData.IsMajorDockableNode ) shouldRenderFigures = true;
		else if ( this.GetIsPlayerOwned( true ) ) shouldRenderFigures = true;
		else shouldRenderFigures = this.CurrentlyUnderAttackBy_Armadas.Count > 0;

		if ( !shouldRenderFigures ) {
			Game.Instance.ApplyNoZoomTransform();
				RenderCriticalOverlayDataIfAny( R, screenPoint );
			Game.Instance.ApplyZoomTransform();
			return; //no military only presence to report; skip it entirely
		}

		Game.Instance.ApplyNoZoomTransform();
		// Grows by 22 after each row that is drawn, so every following row, including the RCI row,
		// starts below the rows already drawn.
		int yOffset = 0;
		DrawLayer overlayLayer = DrawLayer.MetaMapNodeOverlayData_Low_BySeries;
		if ( GetShouldRenderIconsHigh() )
			overlayLayer = DrawLayer.MetaMapNodeOverlayData_High_BySeries;

		// An owner that is not yet spacefaring gets a single row of summary figures ending with a
		// countdown to spacefaring, and no defence or attack figures.
		if ( !Owner.State.IsSpacefaring ) {
			string notYetSpacefaringDescription = string.Format( Language.Current.GetValue( "MapData_NotYetSpacefaring" ), Configuration.ToHoursAndMinutesString( Owner.State.GetSecondsRemainingUntilSpacefaringDisplayOnly() ) );
			RenderFiguresStuff( R, screenPoint.X, screenPoint.Y, overlayLayer,
				CreateLocalAllianceFigure(),
				CreateLocalEventFigure(),
				CreateLocalDrasticActionFigure(),
				CreateInfluenceFigure(),
				CreatePlanetCompatibilityFigure(),
				PlanetFigures.Create( Game.imgTimeTillSpaceFaring, Configuration.ToHoursAndMinutesString( Owner.State.GetSecondsRemainingUntilSpacefaringDisplayOnly() ), BitmapFontType.UnispaceGlow, 60 /*fractionalScale*/, notYetSpacefaringDescription ));
		} else {

			string defenseArmadaTooltipKey;
			string defenseArmadaPowerTooltipKey;

			int totalPopulation_IndependentOfPopulationCircle = GetTotalPopulation( true );
			string totalPopulation_IndependentOfPopulationCircle_Text = Configuration.GetNumberFormattedMillionsBillions( totalPopulation_IndependentOfPopulationCircle, true );
			// If the log is enabled and we're actually looking at this point specifically, we sniff it out and we make a buffer that we can pass into it
			bool isLogging =  (Configuration.GetShouldLog( LoggingType.DefensiveArmadaAutoresolveStrengthComputation ) && (object)this == (object)Game.Instance.MetaMapNodeBeingHoveredOver_Tooltip);
			if ( isLogging ) loggingBuffer.Clear();
			int defendingArmadas;
			float defendingArmadasPower;
			// A player-owned node outside Betrayal mode is defended by contracted security rather
			// than armadas. Its power is that count times the security power multiplier; for
			// example, 5 security at a 1.5 multiplier gives 7.5, which shows as "8" with the
			// "#,##0" format.
			if ( GetIsPlayerOwned( true ) && World.Instance.GameMode != GameModeType.Betrayal_EXP1 ) {
				defendingArmadas = World.Instance.PlayerContractedSecurity;
				defendingArmadasPower = defendingArmadas * World.Instance.GetPlayerSecurityGoonPowerMultiplier();
				defenseArmadaTooltipKey = "MapData_GoonDefense";
				defenseArmadaPowerTooltipKey = "MapData_GoonPowerDefense";
			} else {
				defenseArmadaTooltipKey = "MapData_ArmadaDefense";
				defenseArmadaPowerTooltipKey = "MapData_ArmadaPowerDefense";
				// The count includes both this node's own defence armadas and allied armadas.
				// Power starts from the allies' effective power and then adds the autoresolve
				// strength of each of this node's armadas, passing the log buffer only while
				// logging.
				defendingArmadas = DefenseArmadas.Count + CurrentlyDefendedByAllies_Armadas.Count;
				defendingArmadasPower = CurrentlyDefendedByAllies_ArmadaEffectivePower;
				if ( DefenseArmadas.Count > 0 ) {
					for ( int i = 0; i < DefenseArmadas.Count; i++ )
						defendingArmadasPower += DefenseArmadas[i].GetCurrentStrengthForAutoresolve( isLogging ? loggingBuffer : null );
				}
			}

			// The log is written once, after every armada has added its part, and the buffer is
			// cleared so the next user starts empty.
			if ( isLogging ) {
				ZenmevelDebugging.ZenmevelDebugLog( loggingBuffer.ToString() );
				loggingBuffer.Clear();
			}

			int attackingArmadas = GetNumberOfArmadasAttackingMe();
			// The armada power query is skipped when no armadas attack, and the power is reported
			// as 0.
			int attackingArmadasPower = attackingArmadas <= 0 ? 0 : GetEffectivePowerLevelOfArmadasAttackingMe();
			int attackingGroundPower = GetEffectiveGroundPowerAttackingMe();

			// The static list is shared by all nodes. Each row is copied out with ToArray before
			// the list is cleared again, so figures from one row never carry into the next.
			tempStatic_CheckForRenderOverlayData.Clear();
			List<PlanetFigures> figures = tempStatic_CheckForRenderOverlayData;
			// The tooltip delegates capture the tooltip keys and look up the localized text only
			// when the delegate runs, not while the figure is built.
			figures.Add( PlanetFigures.Create( Game.imgArmadaDefense, defendingArmadas.ToString(), BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, delegate () { this.Helper_DefenderTooltip( Language.Current.GetValue( defenseArmadaTooltipKey ), false ); } ) );
			figures.Add( PlanetFigures.Create( Game.imgArmadaPowerDefense, defendingArmadasPower.ToString("#,##0"), BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, delegate () { this.Helper_DefenderTooltip( Language.Current.GetValue( defenseArmadaPowerTooltipKey ), false ); } ) );
			// Major nodes that are not player-owned (or any major node in Betrayal mode) show
			// defence plus ground soldiers in the first row, and an attacker row only when armadas
			// or ground troops attack. All other nodes get no first row here and always get the
			// attacker row, with zero counts if nothing attacks.
			if ( TypeData.IsMajorDockableNode && (!GetIsPlayerOwned( true ) || World.Instance.GameMode == GameModeType.Betrayal_EXP1) ) {
				figures.Add( PlanetFigures.Create( Game.imgSoldiers, Configuration.GetNumberFormattedBillionsTrillions( GetEffectiveLocalGroundPower( true, false ), true ), BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, delegate () { this.Helper_DefenderTooltip( Language.Current.GetValue( "MapData_SoldierPowerDefense" ), true ); } ) );
				RenderFiguresStuff( R, screenPoint.X, screenPoint.Y + yOffset, overlayLayer,
					figures.ToArray() );
				figures.Clear();
				yOffset += 22;

				if ( attackingArmadas > 0 || attackingGroundPower > 0 ) {
					Helper_AddAttackerFigures( attackingArmadas, attackingArmadasPower, figures );
					if ( TypeData.IsMajorDockableNode && attackingGroundPower > 0 ) 
						figures.Add( PlanetFigures.Create( Game.imgSoldiersAttack, Configuration.GetNumberFormattedMillionsBillions( attackingGroundPower, true ), BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, delegate () { this.Helper_AttackerTooltip( Language.Current.GetValue( "MapData_SoldierPowerAttack" ) ); } ) );
					RenderFiguresStuff( R, screenPoint.X, screenPoint.Y + yOffset, overlayLayer,
						figures.ToArray() );
					figures.Clear();

					yOffset += 22;
				}
			} else {
				
				Helper_AddAttackerFigures( attackingArmadas, attackingArmadasPower, figures );
				RenderFiguresStuff( R, screenPoint.X, screenPoint.Y + yOffset, overlayLayer,
					figures.ToArray() );
				figures.Clear();
				yOffset += 22;
			}

			// Minor nodes leave the list empty, so this last call gets an empty array but still
			// advances yOffset.
			if ( TypeData.IsMajorDockableNode ) {
				figures.Add( CreateLocalAllianceFigure() );
				figures.Add( CreateLocalEventFigure() );
				figures.Add( CreateLocalDrasticActionFigure() );
				figures.Add( CreateInfluenceFigure() );
				figures.Add( CreatePlanetCompatibilityFigure() );
				double growth = GetEffectiveAveragePopulationGrowth( Owner.Type );
				// Positive growth gets a leading "+", while zero or negative growth gets a colour
				// tag instead and keeps its own minus sign: 0.25 becomes "+0.25", -1.5 becomes
				// "[#ffa579]-1.5", and 0 becomes "[#ffa579]0".
				string growthText = (growth > 0 ? "+" : "[#ffa579]") + growth.ToString( "#,##0.##" );
				figures.Add( PlanetFigures.Create( Game.imgPopulation, totalPopulation_IndependentOfPopulationCircle_Text, BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, Language.Current.GetValue( "MapData_Population" ) + "\n" + string.Format( Language.Current.GetValue( "CurrentMedianPopulationGrowth" ), growthText ) ) );
			}
			RenderFiguresStuff( R, screenPoint.X, screenPoint.Y + yOffset, overlayLayer,
				figures.ToArray() );
			yOffset += 22;
			figures.Clear();
		}

		// The RCI row goes below the last row drawn, using the yOffset built up so far.
		if ( Owner.State.IsSpacefaring && Game.Instance.GameSettings.ShowRCIValuesOnAllPlanetOverlays && TypeData.IsMajorDockableNode ) {
			int yForRCIs = screenPoint.Y + yOffset;
			RenderRCIStuff( R, screenPoint.X, yForRCIs, overlayLayer );
		}
		Game.Instance.ApplyZoomTransform();
	}

	
	/// <summary>
	/// When no armadas attack, both figures still carry their "0" text but get a fractional scale
	/// of 0 instead of 1.
	/// </summary>
	private void Helper_AddAttackerFigures( int attackingArmadas, int attackingArmadasPower, List<PlanetFigures> figures ) {
		figures.Add( PlanetFigures.Create( Game.imgArmadaAttack, attackingArmadas.ToString(), BitmapFontType.UnispaceGlow, attackingArmadas == 0 ? 0 : 1 /*fractionalScale*/, delegate () { this.Helper_AttackerTooltip( Language.Current.GetValue( "MapData_ArmadaAttack" ) ); } ) );
		figures.Add( PlanetFigures.Create( Game.imgArmadaPowerAttack, attackingArmadasPower.ToString("#,##0"), BitmapFontType.UnispaceGlow, attackingArmadas == 0 ? 0 : 1 /*fractionalScale*/, delegate () { this.Helper_AttackerTooltip( Language.Current.GetValue( "MapData_ArmadaPowerAttack" ) ); } ) );
	}

	/// <summary>
	/// Builds the attacker tooltip. Every node, with no filter, is asked to add its attacks on this
	/// node into the attacker slot of the race-by-node-type table. Then each race and node type
	/// with a positive tally gets a line, followed by detail lines from the most recent day's NPC
	/// combat record for that pair.
	/// </summary>
	private void Helper_AttackerTooltip( string Prefix ) {
		ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
		buffer.Add( Prefix );

		ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> dataArray =
			new ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>>( RaceType.Length );
		World.Instance.DoForNodesMeeting( null, delegate( MetaMapNode node ) {
			node.DoUpdateUnderAttackCount_InLoopLogic( dataArray, null, this );
		} );

		// Walks races from Acutian up to Length and node types from HomeFleet up to Length. A race
		// with no table entry leaves typeArray null, which the test inside the loop guards
		// against.
		for ( RaceType race = RaceType.Acutian ; race < RaceType.Length; race++ ) {
			ZenmevelEnumIndexedArray_MetaMapNodeType<float> typeArray = dataArray[race];
			for ( MetaMapNodeType type = MetaMapNodeType.HomeFleet ; type < MetaMapNodeType.Length; type++ ) {
				NPCCombatRecordLineItem lineItem = MostRecentDay_NPCCombatRecord.GetLineItemFor(race, type);
				if ( typeArray != null && typeArray[type] > 0 ) {
					buffer.Add("\n" ).Add( string.Format(Language.Current.GetValue("AttackerTooltip_Line"), race.GetData().ColorHex + race.GetData().Name, type.GetData().NameInternal, typeArray[type].ToString("#,##0")));
					// When planetary defences did damage, the three-figure "with guns" line is
					// used. Otherwise the general fleet line appears only if either fleet damage
					// figure is positive. Each number uses a format chosen from its own magnitude.
					if ( lineItem.PowerDamageTakenFromPlanetaryDefenses > 0 ) {
						buffer.Add( "\n" ).Add( string.Format(Language.Current.GetValue("AttackerTooltip_AdditionalLine_FleetCombatWithGuns"),
							lineItem.PowerDamageDoneToDefendingFleets.ToString( Configuration.GetStringFormatForMagnitude( lineItem.PowerDamageDoneToDefendingFleets, 0 ) ),
							lineItem.PowerDamageTakenFromDefendingFleets.ToString( Configuration.GetStringFormatForMagnitude( lineItem.PowerDamageTakenFromDefendingFleets, 0 ) ),
							lineItem.PowerDamageTakenFromPlanetaryDefenses.ToString( Configuration.GetStringFormatForMagnitude( lineItem.PowerDamageTakenFromPlanetaryDefenses, 0 ) ) ) );
					}
					else if ( lineItem.PowerDamageDoneToDefendingFleets > 0 || lineItem.PowerDamageTakenFromDefendingFleets > 0 ) {
						buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue("AttackerTooltip_AdditionalLine_FleetCombatGeneral"),
							lineItem.PowerDamageDoneToDefendingFleets.ToString( Configuration.GetStringFormatForMagnitude( lineItem.PowerDamageDoneToDefendingFleets, 0 ) ),
							lineItem.PowerDamageTakenFromDefendingFleets.ToString( Configuration.GetStringFormatForMagnitude( lineItem.PowerDamageTakenFromDefendingFleets, 0 ) ) ) );
					}
					// A positive bombardment value is shown as damage. The value -1 marks a race
					// that refrained from bombarding and gets its own line, and zero adds nothing.
					if ( lineItem.PopulationDamageDoneToPlanetByBombardment > 0 ) {						
						buffer.Add( "\n" ).Add( string.Format(Language.Current.GetValue("AttackerTooltip_AdditionalLine_Bombardment"),
							GetStringForPopulationDamage( lineItem.PopulationDamageDoneToPlanetByBombardment ) ) );
					} else if ( lineItem.PopulationDamageDoneToPlanetByBombardment == -1 )
						buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "AttackerTooltip_AdditionalLine_HonorablyRefrainedFromBombardment" ),
							race.GetData().Name ) );
				}
				// The invasion lines sit outside the tally test, so a race can get them even when
				// it has no attacking fleets counted this frame. Here too, -1 marks a race that
				// refrained.
				if ( lineItem.PopulationDamageDoneToPlanetByInvasion == -1 )
					buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "AttackerTooltip_AdditionalLine_AndorsRefrainedFromInvasion" ),
						race.GetData().Name ) );
				else if ( lineItem.PopulationDamageDoneToPlanetByInvasion > 0 || lineItem.PopulationDamageTakenInInvasion > 0 ) {
					// Invaders count both invading ground troops and resistance fighters. Their
					// power rounds up after the race's global ground multiplier; for example, 999
					// invaders at 1.5 gives 1498.5, shown as 1,499.
					int invaders = MinorityPopulation[race][MinorityPopulationType.InvadingGroundTroop] + MinorityPopulation[race][MinorityPopulationType.ResistanceFighter];
					int invadersWithPower = Mathf.CeilToInt( invaders * race.GetData().State.GetGlobalGroundCombatMultiplier() );
					string headline = "AttackerTooltip_GroundForcesLine";
					// The resistance headline is used only when no invading troops remain but
					// resistance fighters do; any invading troops keep the ground forces headline.
					if ( MinorityPopulation[race][MinorityPopulationType.InvadingGroundTroop] <= 0 &&
						MinorityPopulation[race][MinorityPopulationType.ResistanceFighter] > 0 )
						headline = "AttackerTooltip_ResistanceLine";
					buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( headline ),
						race.GetData().ColorHex + race.GetData().Name,
						invaders.ToString( "#,##0" ),
						invadersWithPower.ToString( "#,##0") ) );
					headline = "AttackerTooltip_AdditionalLine_GroundCombatGeneral";
					if ( race == RaceType.Peltian )
						headline = "AttackerTooltip_AdditionalLine_GroundCombatPeltian";
					buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( headline ),
						GetStringForPopulationDamage( lineItem.PopulationDamageDoneToPlanetByInvasion ),
						GetStringForPopulationDamage( lineItem.PopulationDamageTakenInInvasion ) ) );
				}
			}
		}
		
		// Nothing is returned. The finished text replaces whatever tooltip text the solar map was
		// going to show.
		Game.Instance.SolarMapTooltipTextForStandardAnchoring = buffer.ToString();
	}

	/// <summary>
	/// Builds the defender tooltip with the same all-node scan as the attacker tooltip, filling the
	/// defender slot instead. It starts with this node's own space strength, adds its local ground
	/// power only when asked and only if it is positive, then lists each race and node type with a
	/// positive defending tally.
	/// </summary>
	private void Helper_DefenderTooltip( string Prefix, bool IncludeGroundForces ) {
		ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
		buffer.Add( Prefix );
		
		ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> dataArray =
			new ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>>( RaceType.Length );
		World.Instance.DoForNodesMeeting( null, delegate( MetaMapNode node ) {
			node.DoUpdateUnderAttackCount_InLoopLogic( null, dataArray, this );
		} );

		buffer.Add( "\n" ).Add( string.Format(Language.Current.GetValue("DefenderTooltip_SpaceForcesLine"), Owner.ColorHex + Owner.Name,Language.Current.GetValue("PlanetarySpaceDefenseForces"), GetTotalStrengthForAutoresolve().ToString("#,##0")));
		if ( IncludeGroundForces ) {
			double groundTroops = GetEffectiveLocalGroundPower( true, false );
			if ( groundTroops > 0 ) {
				buffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "DefenderTooltip_GroundForcesLine" ), Owner.ColorHex + Owner.Name, Language.Current.GetValue( "PlanetaryGroundDefenseForces" ), groundTroops.ToString( "#,##0" ) ) );
			}
		}

		for ( RaceType race = RaceType.Acutian ; race < RaceType.Length; race++ ) {
			ZenmevelEnumIndexedArray_MetaMapNodeType<float> typeArray = dataArray[ race ];
			for ( MetaMapNodeType type = MetaMapNodeType.HomeFleet ; type < MetaMapNodeType.Length; type++ ) {
				if ( typeArray != null && typeArray[type] > 0 )
					buffer.Add( "\n" ).Add( string.Format(Language.Current.GetValue("DefenderTooltip_Line"), race.GetData().ColorHex + race.GetData().Name, type.GetData().NameInternal, typeArray[type].ToString("#,##0") ) );
			}
		}

		Game.Instance.SolarMapTooltipTextForStandardAnchoring = buffer.ToString();
	}
	/// <summary>
	/// Formats a population figure given in millions. Values of 1 or more get an "m" suffix (2.5
	/// becomes "2.5m"), values from 0.001 up are shown in thousands (0.0042 becomes "4.2k"), and
	/// smaller values are shown as whole people (0.0005 becomes "500").
	/// </summary>
	private static string GetStringForPopulationDamage( double magnitude ) {
		string text;
		if ( magnitude >= 1 )
			text = magnitude.ToString( "#,##0.#" ) + "m";
		else if ( magnitude >= 0.001 )
			text = ( magnitude * 1000 ).ToString( "#,##0.#" ) + "k";
		else
			text = ( magnitude * 1000000 ).ToString( "#,##0" );
		return text;
	}

	private void RenderCriticalOverlayDataIfAny( UnityRenderer R, ZenmevelPoint dataScreenPoint ) {
		// Uses the same high or low layer choice as the full overlay, so the critical row sits on
		// the layer the full figures would use.
		DrawLayer overlayLayer = DrawLayer.MetaMapNodeOverlayData_Low_BySeries;
		if ( GetShouldRenderIconsHigh() )
			overlayLayer = DrawLayer.MetaMapNodeOverlayData_High_BySeries;
		RenderFiguresStuff( R, dataScreenPoint.X, dataScreenPoint.Y, overlayLayer,
			CreateLocalAllianceFigure(),
			CreateLocalEventFigure(),
			CreateLocalDrasticActionFigure() );
	}

	private PlanetFigures CreateLocalEventFigure() {
		// With no current event, or with the notifications sidebar mechanic disabled, an empty
		// figure (null image, empty text, scale 0) is returned instead of null, so callers can
		// always pass the result straight to RenderFiguresStuff.
		if ( CurrentEvent == null || !GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled() ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
		else {
			GameImage image = CurrentEvent.Type.GetData().CategoryIcon;
			return PlanetFigures.Create( image, CurrentEvent.CurrentEventRemainingMonths.ToString(), BitmapFontType.UnispaceGlowOrange, 1 /*fractionalScale*/, "[#ffdb6f]" + CurrentEvent.Type.GetData().Name + "[#ffffff]\n" + CurrentEvent.Type.GetData().Description + "\n" + string.Format(Language.Current.GetValue("MonthsRemainingForEvent"), CurrentEvent.CurrentEventRemainingMonths.ToString("#,##0")));
		}
	}
	private PlanetFigures CreateLocalDrasticActionFigure() {
		// Only major nodes not owned by the player can show a drastic action. A remaining count of
		// 0 is shown as "???", and the target line is added only when the action has a target
		// node.
		if ( !this.TypeData.IsMajorDockableNode || GetIsPlayerOwned( true ) ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
		else {
			RaceAction action = Owner.State.GetCurrentDrasticAction();
			if ( action == null ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
			else return PlanetFigures.Create( NodeEventType.MilitaryProductionSlowDown.GetData().CategoryIcon, action.RemainingMonths == 0 ? "???" : action.RemainingMonths.ToString(), BitmapFontType.UnispaceGlowOrange, 1 /*fractionalScale*/, "[#ffdb6f]" + action.GetFormattedName() + "[#ffffff]\n" + (action.TargetNode==null ? "" : (string.Format(Language.Current.GetValue("TargetLocation"), action.TargetNode.IndividualName + " (" + action.TargetNode.Owner.Name + ")\n"))) + action.TypeData.Description + "\n" + string.Format(Language.Current.GetValue("MonthsRemainingForAction"), action.RemainingMonths.ToString("#,##0")));
		}
	}

	private PlanetFigures CreateInfluenceFigure() {
		// Influence is rounded to a whole number, and a negative value uses the red font; for
		// example, -3.6 shows as a red "-4".
		if ( !this.TypeData.IsMajorDockableNode || GetIsPlayerOwned( true ) ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
		else {
			float influence = Owner.State.Influence;
			return PlanetFigures.Create( Game.imgInfluence, Mathf.RoundToInt( influence ).ToString(), influence >= 0 ? BitmapFontType.UnispaceGlow : BitmapFontType.UnispaceGlowRed, 1 /*fractionalScale*/, Language.Current.GetValue( "ContractScreenExplanation_InfluenceBrief" ) );
		}
	}

	private PlanetFigures CreatePlanetCompatibilityFigure() {
		if ( !this.TypeData.IsMajorDockableNode ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
		else {
			// Uses the same log-only-for-hovered-node pattern as the defence strength computation.
			bool isLogging = Configuration.GetShouldLog( LoggingType.CompatibilityComputation ) && (object)Game.Instance.MetaMapNodeBeingHoveredOver_Tooltip == (object)this;
			if ( isLogging ) loggingBuffer.Clear();
			float compat = Owner.State.GetCompatibilityFor( this, isLogging ? loggingBuffer : null );
			if ( isLogging ) {
				ZenmevelDebugging.ZenmevelDebugLog( loggingBuffer.ToString() );
				loggingBuffer.Clear();
			}
			// Compatibility is shown with two decimals and turns red below 1; for example, 0.95
			// shows as a red "0.95", while 1.00 keeps the normal font.
			return PlanetFigures.Create( Game.imgPlanetCompatibility, compat.ToString("0.00"), compat >= 1 ? BitmapFontType.UnispaceGlow : BitmapFontType.UnispaceGlowRed, 1 /*fractionalScale*/, Language.Current.GetValue( "NodeSummary_PlanetCompatibility_Brief" ) );
		}
	}
	private PlanetFigures CreateLocalAllianceFigure() {
		// A figure appears only for major, non-player nodes whose owner is in an alliance. Its
		// text is a single space, so only the alliance icon is visible.
		if ( !this.TypeData.IsMajorDockableNode || this.GetIsPlayerOwned( true ) || this.Owner.State.CurrentAlliance == AllianceType.None ) return PlanetFigures.Create( null, "", BitmapFontType.UnispaceGlow, 0 /*fractionalScale*/, "" );
		else {
			AllianceTypeData allyData = this.Owner.State.CurrentAlliance.GetData();
			return PlanetFigures.Create( allyData.Icon24, " ", BitmapFontType.UnispaceGlow, 1 /*fractionalScale*/, "[#ffdb6f]" + allyData.Name + "[#ffffff]\n" + allyData.Description );
		}
	}

	/// <summary>
	/// Returns 0 when the RCI mechanic is disabled, otherwise the x position just past the last
	/// entry. Width comes from the economic icon and height from the public order icon. With an
	/// entry width of 20 and a spacing of 15, totalWidth is 70, x starts 70 left of the centre and
	/// the background is 140 wide, which is exactly four entries of 35.
	/// </summary>
	public int RenderRCIStuff( UnityRenderer R, int rciCenterX, int rciIconY, DrawLayer DrawLayer ) {
		if ( !GameMechanicType.RCIData.GetData().GetIsEnabled() ) return 0;

		int entryWidth = RCIBarType.Economic.GetData().IconStable.SpriteWidth;
		int entryHeight = RCIBarType.PublicOrder.GetData().IconStable.SpriteHeight;
		int totalWidth = entryWidth * 2 + SPACING_FOR_RCI_TEXT * 2;
		int x = rciCenterX - totalWidth;

		R.Draw9PartSprite( Game.defPanelTextDarker, x, rciIconY, Mathf.RoundToInt( totalWidth * 2 ), entryHeight, false, DrawIn.ScreenUnits, ColorMath.White, DrawLayer );

		for ( RCIBarType barType = RCIBarType.Economic ; barType < RCIBarType.Length; barType++ ) {
			GameImage icon = barType.GetData().IconStable;
			ZenmevelRectangle rciBounds = ZenmevelRectangle.AllZerosInstance;
			rciBounds.X = x;
			rciBounds.Y = rciIconY;
			rciBounds.Width = entryWidth + SPACING_FOR_RCI_TEXT;
			rciBounds.Height = entryHeight;
			// Only the bar this node is trending on swaps its stable icon for the rising or
			// falling version.
			if ( this.TrendingRCIValue == barType ) {
				if ( this.TrendingPositive )
					icon = barType.GetData().IconRising;
				else
					icon = barType.GetData().IconFalling;
			}
			bool drawTwice = false;
			// The mouse zone below records the hovered icon and its position. On the next frame,
			// the entry whose icon reference and position both match draws its icon and value
			// again at the same spot as a hover highlight.
			if ( (object)Game.Instance.ButtonImageToDrawTwice == (object)icon ) {
				if ( Game.Instance.ButtonImageToDrawTwice_X == rciBounds.X && Game.Instance.ButtonImageToDrawTwice_Y == rciBounds.Y )
					drawTwice = true;
			}
			R.DrawImage( icon, x, rciIconY, DrawFrom.UpperLeftScreen, DrawLayer );
			if ( drawTwice ) {
				R.DrawImage( icon, x, rciIconY, DrawFrom.UpperLeftScreen, DrawLayer );
				R.DrawImage( icon, x, rciIconY, DrawFrom.UpperLeftScreen, DrawLayer );
				R.DrawImage( icon, x, rciIconY, DrawFrom.UpperLeftScreen, DrawLayer );
				R.DrawImage( icon, x, rciIconY, DrawFrom.UpperLeftScreen, DrawLayer );
			}
			// The value is rounded to an integer for display, and negative values use the orange
			// font.
			int valueEntry = Mathf.RoundToInt( GetRCIImpact( barType, RCIImpact.DisplayOnly_LiteralValue ) );
			R.DrawSpriteText( valueEntry.ToString(), rciBounds.X + entryWidth + 2, rciBounds.Y - 3, 13, ColorMath.White, valueEntry >= 0 ? BitmapFontType.UnispaceGlow : BitmapFontType.UnispaceGlowOrange, DrawIn.ScreenUnits, DrawLayer );
			if ( drawTwice ) {
				R.DrawSpriteText( valueEntry.ToString(), rciBounds.X + entryWidth + 2, rciBounds.Y - 3, 13, ColorMath.White, valueEntry >= 0 ? BitmapFontType.UnispaceGlow : BitmapFontType.UnispaceGlowOrange, DrawIn.ScreenUnits, DrawLayer );
				R.DrawSpriteText( valueEntry.ToString(), rciBounds.X + entryWidth + 2, rciBounds.Y - 3, 13, ColorMath.White, valueEntry >= 0 ? BitmapFontType.UnispaceGlow : BitmapFontType.UnispaceGlowOrange, DrawIn.ScreenUnits, DrawLayer );
			}

			// A for-loop variable is shared across iterations in C#, so the delegate needs this
			// per-iteration copy; without it, every zone would see barType after the loop had
			// already reached Length. The icon and rciBounds are declared inside the loop, so each
			// delegate already gets its own.
			RCIBarType indexForDelegate = barType;
			// The zone lasts only for this frame and is registered again on each draw. Hovering
			// always records the highlight. On the first unhandled left or right mouse-down event
			// it returns false without a tooltip, and otherwise it builds the tooltip and returns
			// true.
			Game.Instance.AddMouseZone_ThisFrameOnly( rciBounds, delegate ( ZenmevelMouseInput input ) {
				Game.Instance.ButtonImageToDrawTwice = icon;
				Game.Instance.ButtonImageToDrawTwice_X = rciBounds.X;
				Game.Instance.ButtonImageToDrawTwice_Y = rciBounds.Y;
				if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent &&
					!input.IsUnhandledRightMouseDownFirstEvent ) {

					float value = this.GetRCIImpact( indexForDelegate, RCIImpact.DisplayOnly_LiteralValue );
					// The temporary buffer is released in the finally block, so it is returned
					// even if building the text throws.
					ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
					try {
						buffer.Add( "[#ffee9c]" );
						buffer.Add( indexForDelegate.GetData().Name );
						buffer.Add( "[#ffffff] " );
						buffer.Add( value.ToString( "0.##" ) );
						buffer.Add( " (" ).Add( RCIRangeTypeData.GetRangeFor( value ).GetData().Name ).Add( ")" );
						if ( this.TrendingRCIValue == indexForDelegate ) {
							buffer.Add( "\n" );
							if ( this.TrendingPositive )
								buffer.Add( Language.Current.GetValue( "OverlayDataRCITrendingUp" ) );
							else
								buffer.Add( Language.Current.GetValue( "OverlayDataRCITrendingDown" ) );
						}
						buffer.Add( "[#ffffff]\n" );
						buffer.Add( indexForDelegate.GetData().Description );
						WriteSpecificRCIImpactsToBuffer( indexForDelegate, buffer );
						// While the node summary window is about to be drawn, the text is added as
						// a line of the next GUI tooltip; otherwise it replaces the solar map
						// tooltip text.
						if ( NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame )
							ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal );
						else
							Game.Instance.SolarMapTooltipTextForStandardAnchoring = buffer.ToString();
					} finally {
						ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
					}
					return true;
				}
				return false;
			} );

			// Each entry advances x by its own width plus the text spacing, and after the loop x
			// is the value returned to the caller.
			x += rciBounds.Width;
		}
		return x;
	}
}
