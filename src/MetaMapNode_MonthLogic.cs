/*
 * Advances one planet-map node by one game month. DoNodeMonthLogic is the single entry point and
 * takes the month number, which gates the quarterly, nine-monthly and other periodic steps. Most
 * of the work runs only for major dockable nodes, in a fixed order: tech and building effects
 * first, then RCI bars, population deaths, ageing, migration and births, then production, unrest,
 * trends, leaders, surplus spending, minorities and prisoners. Event countdowns, ship-construction
 * timers and modifiers then tick for every node. Building changes set a local flag, and the
 * owner's race-wide multipliers are recalculated once at the very end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
	public partial class MetaMapNode {
		/// <summary>
		/// Runs once per month for this node. The order of the blocks matters: deaths come before
		/// ageing and births, and AFA insurgents are counted before the 500-member check that can
		/// spawn pirate bases.
		/// </summary>
		public void DoNodeMonthLogic (int Month) {
			// Recomputed from researched techs every month, so the value follows techs gained or
			// lost since the last tick.
			this.localGroundDefenseAddition = this.GetGroundDefenseAdditionFromTech ();
			bool isRedrawNeeded = false;
			// For dockable non-market nodes only, the flag is reset and then set again when
			// attackers outnumber twice the defenders. With 2 defending armadas, 5 attackers sets
			// it and 4 attackers does not.
			if (this.TypeData.IsDockableNode && !this.TypeData.IsMarketDockable) {
				this.WasUnderOverwhelmingAttackOnLastCheck = false;
				if (this.GetNumberOfArmadasAttackingMe () > this.DefenseArmadas.Count + this.DefenseArmadas.Count)
					this.WasUnderOverwhelmingAttackOnLastCheck = true;
			}
			// An outsourced contract counts down one month per tick and is completed as won when
			// it reaches zero; the reference and timer are then cleared so it cannot complete
			// twice.
			if (this.OutsourcedContract != null) {
				this.OutsourcedContractRemainingTime--;
				if (this.OutsourcedContractRemainingTime <= 0) {
					this.OutsourcedContract.DoCompletionLogic (ContractConclusionType.Won, false, false, ConsequenceType.None);
					this.OutsourcedContract = null;
					this.OutsourcedContractRemainingTime = 0;
				}
			}
			// Everything up to the matching close applies only to major dockable nodes.
			if (this.TypeData.IsMajorDockableNode == true) {
				// Captured here for use inside the DoForActions delegates further down.
				var raceData = this.Owner.State;
				// Each tech the owner has researched gets its per-node monthly hook, walking from
				// the first tech enum value up to Length.
				for (TechType TechType = TechType.SolettaArray; TechType < TechType.Length; TechType++) {

					if (!this.Owner.State.ResearchedTechs[TechType]){
						continue;
					}

					TechType.GetData().DoTechMonthLogic(this, Month);

				
				}
				// Building hooks run once per copy, so three copies of a building call its monthly
				// logic three times.
				for ( NodeBuildingType BuildingType = NodeBuildingType.SolarShield; BuildingType < NodeBuildingType.Length; BuildingType++ ) {

					for ( int i = 0; i < this.Buildings[BuildingType]; i++ )
						BuildingType.GetData().DoBuildingMonthLogic ( this, Month );
				}

				// A new normal construction project is picked only once the current one has no
				// months left.
				if(this.NormalConstructionProjectMonthsRemaining <= 0)
					this.PickNewNormalConstructionProject();

				// Building RCI gains are applied once per building type present, not multiplied by
				// the number of copies, and only on bars whose boost permission impact is
				// non-zero.
				for (NodeBuildingType BuildingType = NodeBuildingType.SolarShield; BuildingType < NodeBuildingType.Length; BuildingType++) {
					if (this.Buildings[BuildingType] <= 0)
						continue;

					for (RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++) {
						if (BuildingType.GetData().RCIMonthlyGain[BarType] == 0)
							continue;
						if (this.GetRCIImpact(BarType, RCIImpact.BuildingAndTechBoostPermission) == 0)
							continue;
						this.ShiftRCIValue(BarType, BuildingType.GetData().RCIMonthlyGain[BarType], false);
					}
				}
				

				// Same rule as the building gains: each researched tech adds its RCIMonthlyGain to
				// every bar that permits building and tech boosts.
				for (TechType TechType = TechType.SolettaArray; TechType < TechType.Length; TechType++) { //add local buffs from techs
					if (!this.Owner.State.ResearchedTechs[TechType]) {
						continue;
					}
					var Data = TechType.GetData();
					for (RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++) {
						if (Data.RCIMonthlyGain[BarType] == 0)
							continue;
						if (this.GetRCIImpact(BarType, RCIImpact.BuildingAndTechBoostPermission) == 0)
							continue;
						this.ShiftRCIValue(BarType, Data.RCIMonthlyGain[BarType], false);
					}
				}

				// Bars that allow automatic reduction lose 1 point each month, after the gains
				// above have been added.
				for (RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++) {
					if (this.GetRCIImpact(BarType, RCIImpact.AutomaticReductionPermission) == 0)
						continue;
					this.ShiftRCIValue(BarType, -1f, false);
				}
				// A building type changes how other races regard the owner only when both its
				// positive and its negative attitude factor are set. The per-race amount is
				// multiplied by the number of copies.
				for (NodeBuildingType BuildingType = NodeBuildingType.SolarShield; BuildingType < NodeBuildingType.Length; BuildingType++) { //attitude change for non-owner races
					if (this.Buildings[BuildingType] <= 0)
						continue;
					if (BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRace_Type_Pos == AttitudeFactorType.None || BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRace_Type_Neg == AttitudeFactorType.None)
						continue;
					for (int i = 0; i < BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRaces.Length; i++) {
						// The owner's own entry in the per-race array is skipped, and dead races
						// are skipped below.
						if (i == (int)this.Owner.Type)
							continue;
						if (BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRaces[i] == 0)
							continue;
						if (((RaceType)i).GetData().State.GetIsStillAlive(true)==false)
							continue;
						// A positive entry shifts attitude with the positive factor; a negative
						// entry shifts with the negative factor by the flipped magnitude. For
						// example, -2 with 3 copies shifts by 6 under the negative factor.
						if (BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRaces[i] > 0)
							((RaceType)i).GetData().State.ShiftAttitude(this.Owner.Type, BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRace_Type_Pos, BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRaces[i] * this.Buildings[BuildingType], false);
						else
							((RaceType)i).GetData().State.ShiftAttitude(this.Owner.Type, BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRace_Type_Neg, -BuildingType.GetData().AttitudeChangesMonthlyForNonOwnerRaces[i] * this.Buildings[BuildingType], false);
					}
				}
				
				// Federation members always hold exactly one Federation Ministry, and a redraw is
				// requested only when the count actually changes. Non-members have it set to zero.
				if (this.Owner.State.CurrentAlliance == AllianceType.Federation) {
					if (this.Buildings[NodeBuildingType.FederationMinistry] != 1) {
						this.Buildings[NodeBuildingType.FederationMinistry] = 1;
						isRedrawNeeded = true;
					}

					for (RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++) {
						// The low-value boost impact is added only when positive, so bars it does
						// not lift are left alone.
						var buff = this.GetRCIImpact(BarType, RCIImpact.LowValueBoostFromBeingInFederation);
						if (buff > 0)
							this.ShiftRCIValue(BarType, buff, false);
					}
				}
				else
					this.Buildings[NodeBuildingType.FederationMinistry] = 0;
				
				// While the owning race is Obscura-invaded, the node is stripped: outposts give up
				// their armadas and are marked destroyed, stored resources are zeroed, and every
				// building except the particle cache is cleared.
				if (this.Owner.State.IsObscuraInvadedRace) {
					if (this.TypeData.IsOutpost) {
						// Because i is stepped back after RemoveAt, i returns to 0 on each pass
						// while armadas remain. Each defense armada therefore ends up in its own
						// new attack-fleet node, not just the first one.
						for (int i = 0; i < this.DefenseArmadas.Count && i < 1; i++) {
							var A = this.DefenseArmadas[i];
							var newNode = MetaMapNode.CreateNewOnServerOnly ( MetaMapNodeType.AttackFleet, this.Location, this.Owner );
							this.DefenseArmadas.RemoveAt ( i-- );
							newNode.AddDefenseArmada ( A );
						}
						this.DoOnOutpostDeathParticles();
						this.HasBeenDestroyedByMetaMapAOE = true;
						this.Owner.State.ReevaluateAllArmadaPriorities();
					}
					for ( PlanetRawResourceType PlanetRawResourceType = PlanetRawResourceType.Cesium; PlanetRawResourceType < PlanetRawResourceType.Length; PlanetRawResourceType++ )
						this.SetStoredResourceAmount(PlanetRawResourceType, 0);
					for ( NodeBuildingType BuildingType = NodeBuildingType.SolarShield; BuildingType < NodeBuildingType.Length; BuildingType++ ) {
						if (BuildingType == NodeBuildingType.ObscuraParticleCache)
							continue;
						this.Buildings[BuildingType] = 0;
					}
					// The cache exists only while the Obscura have not captured a planet and fewer
					// than 120 solar months have passed.
					bool Provides = !World.Instance.HaveObscuraCapturedPlanet && World.Instance.SolarMonths < 120;
					if (Provides == true)
						this.Buildings[NodeBuildingType.ObscuraParticleCache] = 1;
					else {
						// When the cache stops being provided, half the adult population joins the
						// ground soldiers. The cache is zeroed in the same step, so this
						// conversion happens once.
						if ( this.Buildings[NodeBuildingType.ObscuraParticleCache] > 0 ) {
							this.Population[ProfessionType.GroundSoldiers] += this.GetTotalAdultPopulation() / 2;
							this.Buildings[NodeBuildingType.ObscuraParticleCache] = 0;
						}
					}
					// Transports are reset to the ground-soldier count plus 333 every month, not
					// accumulated.
					this.Stockpile[StockpileItemType.PersonnelTransports] = this.Population[ProfessionType.GroundSoldiers] + 333;
				}
				else
					this.Buildings[NodeBuildingType.ObscuraParticleCache] = 0;
				// Unusable land converts through a fractional accumulator: rate = quarter
				// compatibility × environmental impact × (budget share / 0.20) × 0.1. With
				// compatibility 1, impact 1 and a 20% budget, the rate is 0.1, so one unit
				// converts every 10 months.
				if ( this.UnusableLandArea > 0 ) {
					var unusableLandConversionRate = this.Owner.State.GetQuarterCompatibilityFor(this);
					unusableLandConversionRate *= this.GetRCIImpact(RCIBarType.Environmental, RCIImpact.UnusableLandConversion);
					unusableLandConversionRate *= this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.UsableLandAreaExpansion) / 0.20f;
					unusableLandConversionRate *= 0.1f;

					this.ProgressTowardsNextUnitOfUsableLand += unusableLandConversionRate;

					// Whole units carry over while fractions stay in the accumulator. The loop
					// also stops when unusable land runs out, leaving any leftover progress in
					// place.
					while (this.ProgressTowardsNextUnitOfUsableLand >= 1 && this.UnusableLandArea > 0) {
						this.ProgressTowardsNextUnitOfUsableLand--;
						this.UnusableLandArea--;
						this.UsableLandArea++;
					}
				}
				
				// Majority deaths are rolled inclusively between the owner race's minimum and
				// maximum rates and applied through KillPopulation.
				int deaths = Configuration.PermanentRandom.NextInclus ( this.CalculateMinimumDeathRate ( this.Owner.Type, false ), this.CalculateMaximumDeathRate ( this.Owner.Type, false ) );
				deaths = this.KillPopulation ( deaths, false, true, false, false);
				for ( RaceType RaceType = RaceType.Acutian; RaceType < RaceType.Length; RaceType++ ) {

					if ( this.GetTotalMinorityPopulation(RaceType) <= 0 )
						continue;

					// Each minority race rolls its own death count. Expatriates lose the full
					// roll, while refugees and prisoners each lose half of it with a minimum of 1,
					// all capped at what exists. A roll of 5 removes 5, 2 and 2; a roll of 1
					// removes 1 from each group, so the total can exceed the roll.
					int minorityDeaths = Configuration.PermanentRandom.NextInclus ( this.CalculateMinimumDeathRate ( RaceType, false ), this.CalculateMaximumDeathRate ( RaceType, false ) );
					if ( minorityDeaths <= 0 )
						continue;

					int expatriateDeaths = minorityDeaths;
					if ( expatriateDeaths > this.MinorityPopulation[RaceType][MinorityPopulationType.Expatriate] )
						expatriateDeaths = this.MinorityPopulation[RaceType][MinorityPopulationType.Expatriate];
					this.MinorityPopulation[RaceType][MinorityPopulationType.Expatriate] -= expatriateDeaths;

					int refugeeDeaths = minorityDeaths / 2;
					if ( refugeeDeaths < 1 )
						refugeeDeaths = 1;
					if ( refugeeDeaths > this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] )
						refugeeDeaths = this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee];
					this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] -= refugeeDeaths;

					int prisonerDeaths = minorityDeaths / 2;
					if ( prisonerDeaths < 1 )
						prisonerDeaths = 1;
					if ( prisonerDeaths > this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner] )
						prisonerDeaths = this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner];
					this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner] -= prisonerDeaths;
				}

				// Thoraxian nodes age lower children twice per month. All Children9 are then
				// matured into adults.
				this.AgeAllLowerChildren ();
				if ( this.Owner.Type == RaceType.Thoraxian )
					this.AgeAllLowerChildren ();
				this.MatureThisManyChildren9(this.Population[ProfessionType.Children9]);
				// In each minority group where both races are Federation members, prisoners and
				// resistance fighters become refugees. Afterwards one refugee per race settles as
				// an expatriate each month.
				for ( RaceType RaceType = RaceType.Acutian; RaceType < RaceType.Length; RaceType++ ) {

					if ( this.GetTotalMinorityPopulation(RaceType) <=0 )
						continue;

					if ( RaceType.GetData().State.CurrentAlliance == AllianceType.Federation && this.Owner.State.CurrentAlliance == AllianceType.Federation ) {
						if ( this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner] > 0 || this.MinorityPopulation[RaceType][MinorityPopulationType.ResistanceFighter] > 0 ) {
							this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] += this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner];
							this.MinorityPopulation[RaceType][MinorityPopulationType.Prisoner] = 0;
							this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] += this.MinorityPopulation[RaceType][MinorityPopulationType.ResistanceFighter];
							this.MinorityPopulation[RaceType][MinorityPopulationType.ResistanceFighter] = 0;
						}
					}
					if ( this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] > 0 ) {
						this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee]--;
						this.MinorityPopulation[RaceType][MinorityPopulationType.Expatriate]++;
					}
				}

				// Every third month, Federation owners with more than 10 adults (Thoraxians
				// excluded) send one emigrant to each qualifying Federation planet owned by
				// another race.
				if (Month % 3 == 0)
					if ( this.Owner.State.CurrentAlliance == AllianceType.Federation )
						if ( this.GetTotalAdultPopulation() > 10 ) {
							if (this.Owner.Type != RaceType.Thoraxian) {
								for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ ) {
									var P = World.Instance.AllPlanets[i];
									if ( P.TypeData.IsMajorDockableNode == false )
										continue;
									if ( P.Owner == this.Owner )
										continue;
									if ( P.Owner.State.CurrentAlliance != AllianceType.Federation )
										continue;
									// A target qualifies only if its minorities are at most a
									// tenth of its population, both races' attitudes toward each
									// other are positive, it is at or below equilibrium,
									// compatibility is at least 1, and it is not Thoraxian.
									if ( P.GetTotalMinorityPopulation() * 10 > P.GetTotalPopulation ( true ) )
										continue;
									if ( P.Owner.State.GetAttitude ( this.Owner.Type ) <= 0 )
										continue;
									if ( this.Owner.State.GetAttitude ( P.Owner.Type ) <= 0 )
										continue;
									if ( P.GetTotalPopulation ( true ) > P.GetEquilibriumPopulation() )
										continue;
									if ( this.Owner.State.GetCompatibilityFor ( P ) < 1 )
										continue;
									if (P.Owner.Type == RaceType.Thoraxian)
										continue;

									// A civilian leaves first, otherwise a ground soldier. The
									// expatriate is added to the target even when neither pool has
									// anyone left.
									if ( this.Population[ProfessionType.Civilians] > 0 )
										this.Population[ProfessionType.Civilians]--;
									else if ( this.Population[ProfessionType.GroundSoldiers] > 0 )
										this.Population[ProfessionType.GroundSoldiers]--;
									P.AddMinorityPopulation ( this.Owner.Type, MinorityPopulationType.Expatriate, 1 );
								}
							}
						}

				int minBirths = this.CalculateMinimumBirthRate ( this.Owner.Type, false, false );
				int maxBirths = this.CalculateMaximumBirthRate ( this.Owner.Type, false, false );

				// Births are clamped to the free room below max population, never below zero. With
				// max 1000, population 990 and a roll of 30, only 10 children are born.
				float births = Configuration.PermanentRandom.NextInclus ( minBirths, maxBirths );
				int roomForBirths = this.GetMaxPopulation() - this.GetTotalPopulation(true);
				if ( roomForBirths < 0 )
					roomForBirths = 0;
				if ( births > roomForBirths )
					births = roomForBirths;
				if ( births > 0 )
					this.Population[ProfessionType.Children1] += Mathf.RoundToInt ( births );

				// Minority births happen only while minorities are under a tenth of the population
				// and the total is below equilibrium. The for loop below is the body of this if.
				if(this.GetTotalMinorityPopulation() * 10 < this.GetTotalPopulation(true) && this.GetTotalPopulation(true) < this.GetEquilibriumPopulation())
				for ( RaceType RaceType = RaceType.Acutian; RaceType < RaceType.Length; RaceType++ ) {

					if ( this.GetTotalMinorityPopulation(RaceType) <= 0 )
						continue;

					int NewMinorityBabies = Configuration.PermanentRandom.NextInclus ( this.CalculateMinimumBirthRate ( RaceType, false, false ), this.CalculateMaximumBirthRate ( RaceType, false, false ) );
					if ( NewMinorityBabies <= 0 )
						continue;
					// Expatriate groups grow by the full roll and refugee groups by half of it
					// using integer division, so a roll of 1 adds no refugees. Prisoners and
					// resistance fighters never grow here.
					if (MinorityPopulation[RaceType][MinorityPopulationType.Expatriate] > 0) {
						int NewMinorityExpatriateBabies = NewMinorityBabies;
						if ( NewMinorityExpatriateBabies > 0 )
							this.MinorityPopulation[RaceType][MinorityPopulationType.Expatriate] += NewMinorityExpatriateBabies;
					}
					if (MinorityPopulation[RaceType][MinorityPopulationType.Refugee] > 0) {
						int NewMinorityRefugeeBabies = NewMinorityBabies / 2;
						if ( NewMinorityRefugeeBabies > 0 )
							this.MinorityPopulation[RaceType][MinorityPopulationType.Refugee] += NewMinorityRefugeeBabies;
					}
				}

				for ( PlanetRawResourceType PlanetRawResourceType = PlanetRawResourceType.Cesium; PlanetRawResourceType < PlanetRawResourceType.Length; PlanetRawResourceType++ )
					this.AddToStoredResourceAmount(PlanetRawResourceType, this.GetMonthlyDirectResourceIncome(PlanetRawResourceType));

				// Every owner action with a cloning rate adds clones: rate × a rolled birth count,
				// capped by the room below 2,000,000,000, by max-population room when the race is
				// crowded, and finally at 300 per action. Clones enter as Children9 and mature at
				// once.
				this.Owner.State.DoForActions ( delegate ( RaceAction action ) {
					if ( action.TypeData.CloningRate > 0 ) {
						int cloneValue = action.TypeData.CloningRate * Configuration.PermanentRandom.NextInclus ( this.CalculateMinimumBirthRate ( this.Owner.Type, false, false ), this.CalculateMaximumBirthRate ( this.Owner.Type, false, false ) );
						int currentPopulation = this.GetTotalPopulation(true);
						int AmountOfCloneYouCanBirth = 2000000000 - currentPopulation;
						if ( AmountOfCloneYouCanBirth < 0 )
							AmountOfCloneYouCanBirth = 0;
						if ( cloneValue > AmountOfCloneYouCanBirth )
							cloneValue = AmountOfCloneYouCanBirth;
						if ( raceData.EqulibriumConsequenceState == RaceStatus.Crowded ) {
							int roomForClones = this.GetMaxPopulation() - currentPopulation;
							if ( roomForClones < 0 )
								roomForClones = 0;
							if ( cloneValue > roomForClones )
								cloneValue = roomForClones;
						}
						if (cloneValue > 300)
							cloneValue = 300;
						if ( cloneValue > 0 && currentPopulation + cloneValue < 2000000000 ) {
							this.Population[ProfessionType.Children9] += cloneValue;
							this.MatureThisManyChildren9(cloneValue);
						}
					}
				} );
				// Robotic owners have no age structure. The whole population is pooled into
				// Children9 and handed out by the desired portions, rounding down; the remainder
				// is matured by the usual routine. With 100 people and three portions of 0.333,
				// each gets 33 and 1 is left over.
				if ( this.Owner.IsRobotic ) {
					var totalPopulation = this.GetTotalPopulation(false);
					for ( ProfessionType ProfessionType = ProfessionType.Children1; ProfessionType < ProfessionType.Length; ProfessionType++ ) {
						this.Population[ProfessionType] = 0;
					}
					this.Population[ProfessionType.Children9] = totalPopulation;
					for ( ProfessionType ProfessionType = ProfessionType.Children1; ProfessionType < ProfessionType.Length; ProfessionType++ ) {
						float DesiredPortion = this.GetDesiredPortion ( ProfessionType );
						int DesiredPopulation = Mathf.FloorToInt ( totalPopulation * DesiredPortion );
						if ( DesiredPopulation > this.Population[ProfessionType.Children9] )
							DesiredPopulation = this.Population[ProfessionType.Children9];
						this.Population[ProfessionType.Children9] -= DesiredPopulation;
						this.Population[ProfessionType] += DesiredPopulation;
					}
					this.MatureThisManyChildren9(this.Population[ProfessionType.Children9]);
				}

				// Unaligned, uncontrolled races outside tech-race mode keep their Federation-fear
				// building count equal to the number of living major Federation planets. In
				// Betrayal and Invasion modes it is instead the matching max-planets-held value
				// minus 1.
				if ( this.Owner.State.CurrentAlliance != AllianceType.Federation && this.Owner.State.IsBetrayalControlledRace == false && this.Owner.State.IsObscuraInvadedRace == false && World.Instance.GameMode != GameModeType.TechRace_EXP2 ) {
					int federationPlanets = 0;
					if ( this.Owner.State.CurrentAlliance != AllianceType.Federation ) {
						World.Instance.DoForPlanets ( delegate ( MetaMapNode P ) {
							if ( P.TypeData.IsMajorDockableNode == false )
								return;
							if ( P.TypeData.IsDestroyedPlanet == true )
								return;
							if ( P.Owner.State.CurrentAlliance == AllianceType.Federation ) {
								federationPlanets++;
							}
						} );
					}
					if(World.Instance.GameMode == GameModeType.Betrayal_EXP1)
						federationPlanets = World.Instance.HydralMaxPlanetsHeld-1;
					if(World.Instance.GameMode == GameModeType.Invasion_EXP1)
						federationPlanets = World.Instance.ObscuraMaxPlanetsHeld-1;
					var ScaredOfFederationBuilding = this.Owner.ScaredOfFederationBuilding;
					if ( ScaredOfFederationBuilding != NodeBuildingType.None ) {
						if ( this.Buildings[ScaredOfFederationBuilding] != federationPlanets ) {
							this.Buildings[ScaredOfFederationBuilding] = federationPlanets;
							isRedrawNeeded = true;
						}
					}
				}
				// Each population-driven production action adds adults × producer ratio × the
				// race's manufacturing speed to its product's stockpile. The amount is fractional,
				// so the stockpile can hold partial units.
				raceData.DoForActions( delegate (RaceAction action ) {
					if ( action.TypeData.UsesPopulationToProduce == false || action.TypeData.ProducesThis == StockpileItemType.None )
						return;
					float amount = this.GetTotalAdultPopulation() * action.TypeData.ProducerToProductRatio * raceData.TypeData.ManufacturingSpeed;
					this.Stockpile[action.TypeData.ProducesThis] += amount;
				} );
				// Internal war only triggers the ground-attack particle effect here.
				if ( raceData.CurrentState == RaceStatus.InternalWar )
					this.DoOnGroundAttackedParticles();
				// After the Federation forms, non-immune owners that are unaligned or in a hostile
				// alliance, or any owner when no pirate empire exists, gain AFA insurgents. The
				// sources are negative influence divided by -10, the public-order AFA growth
				// impact, an event multiplier, and a tenth of current demonstrators.
				if (World.Instance.HasFederationFormed && !Owner.ImmuneToAFA) {
					if (this.Owner.State.CurrentAlliance == AllianceType.None || this.Owner.State.CurrentAlliance.GetData().IsHostileToPlayer || World.Instance.PirateEmpireExists == false ) {
						int AFAFormulaResult = 0;
						if ( this.Owner.State.Influence < 0 )
							AFAFormulaResult = Mathf.RoundToInt ( this.Owner.State.Influence / -10 );
						AFAFormulaResult += Mathf.FloorToInt ( this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.AFAGrowth ) );
						if ( this.CurrentEvent != null )
							AFAFormulaResult = Mathf.RoundToInt ( AFAFormulaResult * this.CurrentEvent.Type.GetData().AFAEnrollmentMultiplier );
						// Demonstrators are converted, not copied. With 50 demonstrators and no
						// other source, 5 insurgents are added and the demonstrators drop to 45,
						// but only when the capped result is positive.
						int AFADemonstratorsWithDecay = Mathf.FloorToInt ( this.Stockpile[StockpileItemType.AntiFederationDemonstrators] / 10 );
						AFAFormulaResult += AFADemonstratorsWithDecay;
						// Combined AFA may not exceed the population minus 1, so insurgents can
						// never absorb the whole population.
						int CapTotalAFAToNonCivilians = Mathf.FloorToInt ( this.GetTotalPopulation(false) - 1 - this.Stockpile[StockpileItemType.AntiFederationDemonstrators] - this.Stockpile[StockpileItemType.AntiFederationInsurgents] );
						if ( CapTotalAFAToNonCivilians < 0 )
							CapTotalAFAToNonCivilians = 0;
						if ( AFAFormulaResult > CapTotalAFAToNonCivilians )
							AFAFormulaResult = CapTotalAFAToNonCivilians;
						if ( AFAFormulaResult > 0 ) {
							this.Stockpile[StockpileItemType.AntiFederationInsurgents] += AFAFormulaResult;
							this.Stockpile[StockpileItemType.AntiFederationDemonstrators] -= AFADemonstratorsWithDecay;
						}
					}
				}
				// A Federation node with 500 or more combined AFA spawns 5 pirate bases. Up to 500
				// members are then removed, insurgents first and demonstrators for the rest, and
				// 500 population is killed.
				if ( this.Stockpile[StockpileItemType.AntiFederationDemonstrators] + this.Stockpile[StockpileItemType.AntiFederationInsurgents] >= 500 && this.Owner.State.CurrentAlliance == AllianceType.Federation ) {
					for ( int i = 0; i < 5; i++ )
						World.Instance.AddNewPirateBase ( this.Owner.Type, RaceActionType.PirateBaseFormed_500mAFA );
					int CharacterCap = 500;
					int AmountOfInsurgentsRemoved = Mathf.FloorToInt ( this.Stockpile[StockpileItemType.AntiFederationInsurgents] );
					if ( AmountOfInsurgentsRemoved > CharacterCap )
						AmountOfInsurgentsRemoved = CharacterCap;
					this.Stockpile[StockpileItemType.AntiFederationInsurgents] -= AmountOfInsurgentsRemoved;
					CharacterCap -= AmountOfInsurgentsRemoved;
					int AmountOfDemonstratorsRemoved = Mathf.FloorToInt ( this.Stockpile[StockpileItemType.AntiFederationDemonstrators] );
					if ( AmountOfDemonstratorsRemoved > CharacterCap )
						AmountOfDemonstratorsRemoved = CharacterCap;
					this.Stockpile[StockpileItemType.AntiFederationDemonstrators] -= AmountOfDemonstratorsRemoved;
					this.KillPopulation ( 500, false, false, false, false );
				}

				// The impact level is a percent chance. A level of 30 hits on 30 of the 100
				// possible rolls, and the random non-player armada in orbit loses 10 power.
				float level = this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.ChanceToDamageOrbitingArmadas );
				if ( level > 0 && Configuration.PermanentRandom.Next ( 0, 100 ) < level ) {
					var armada = this.GetRandomNonPlayerShipInOrbit();
					if(armada != null)
						armada.LosePower ( 10 );
				}

				// Very low public order can spawn up to three pirate bases in a month. Each round
				// rechecks that more than 100 adults remain before killing 100, and the bar rises
				// by 100 once if any round fired.
				if ( this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) < -2500 ) {
					bool hasDoneAnything = false;
					for ( int i = 0; i < 3; i++ ) {
						if ( this.GetTotalAdultPopulation() > 100 ) {
							hasDoneAnything = true;
							World.Instance.AddNewPirateBase ( this.Owner.Type, RaceActionType.PirateBaseFormed_TerriblePublicOrder );
							this.KillPopulation ( 100, false, true, true, false );
						}
					}
					if ( hasDoneAnything )
						this.ShiftRCIValue ( RCIBarType.PublicOrder, 100, false );
				}

				// The economic, medical and environmental checks each spawn at most one base per
				// month. Each one lifts its own bar by 100 and kills 100 population.
				if ( this.GetRCIImpact ( RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) < -2500 && this.GetTotalAdultPopulation() > 100 ) {
					World.Instance.AddNewPirateBase ( this.Owner.Type, RaceActionType.PirateBaseFormed_TerribleEconomy );
					this.ShiftRCIValue ( RCIBarType.Economic, 100, false );
					this.KillPopulation ( 100, false, true, true, false );
				}
				if ( this.GetRCIImpact ( RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) < -2500 && this.GetTotalAdultPopulation() > 100 ) {
					World.Instance.AddNewPirateBase ( this.Owner.Type, RaceActionType.PirateBaseFormed_TerribleMedical );
					this.ShiftRCIValue ( RCIBarType.Medical, 100, false );
					this.KillPopulation ( 100, false, true, true, false );
				}
				if ( this.GetRCIImpact ( RCIBarType.Environmental, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) < -2500 && this.GetTotalAdultPopulation() > 100 ) {
					World.Instance.AddNewPirateBase ( this.Owner.Type, RaceActionType.PirateBaseFormed_TerribleEnvironmental );
					this.ShiftRCIValue ( RCIBarType.Environmental, 100, false );
					this.KillPopulation ( 100, false, true, true, false );
				}

				// Poor public order lowers every other race's attitude toward the owner by the
				// impact amount; it is skipped when the amount is zero or less.
				float NegativeEffect = this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.ReducesNeighborAttitude );
				if ( NegativeEffect > 0 )
					for ( int i = 0; i < World.Instance.Races.Count; i++ ) {
						var race = World.Instance.Races[i];
						if ( race.TypeData == this.Owner )
							continue;
						race.ShiftAttitude ( this.Owner.Type, AttitudeFactorType.PoorPublicOrder, NegativeEffect, false );
					}

				// Having a trend stopper clears any active trend and prevents a new one from being
				// chosen.
				if ( this.GetHasTrendStopper() != AbilityUseResultType.None ) {
					this.TrendingRCIValue = RCIBarType.None;
					this.TrendingPositive = false;
					this.TrendRemainingMonths = 0;
				}
				else {
					if ( this.TrendingRCIValue != RCIBarType.None ) {
						// Base monthly trend size is 0.15 for positive trends and 0.3 for negative
						// ones, scaled by the bar's rate-multiplier impact.
						float trendValue = (this.TrendingPositive == true ? 0.3f : 0.6f) * 0.5f;

						if ( this.TrendingPositive == true )
							trendValue *= this.GetRCIImpact ( this.TrendingRCIValue, RCIImpact.TrendingPositiveRateMultiplier );
						else
							trendValue *= this.GetRCIImpact ( this.TrendingRCIValue, RCIImpact.TrendingNegativeRateMultiplier );

						// The first researched tech that doubles this bar's positive trends
						// doubles it once, since the loop breaks after one match.
						if ( this.TrendingPositive == true ) {
							for ( TechType TechType = TechType.SolettaArray; TechType < TechType.Length; TechType++ ) {
								if ( this.Owner.State.ResearchedTechs[TechType] == false )
									continue;
								if ( TechType.GetData().DoublesPositiveTrends != this.TrendingRCIValue )
									continue;
								trendValue *= 2;
								break;
							}
							if (World.Instance.GameMode == GameModeType.TechRace_EXP2) {
								trendValue *= this.GetRCIImpact(this.TrendingRCIValue, RCIImpact.TechRaceSelfManagementPositive);
							}
						}
						// Negative trends can be halved once by a tech and once by a building. For
						// example, 0.3 with multiplier 1 and both halvings applies -0.075 this
						// month.
						if ( this.TrendingPositive == false ) {
							for ( TechType TechType = TechType.SolettaArray; TechType < TechType.Length; TechType++ ) {
								if ( this.Owner.State.ResearchedTechs[TechType] == false )
									continue;
								if ( TechType.GetData().HalvesNegativeTrendsOfThis[this.TrendingRCIValue] == false )
									continue;
								trendValue /= 2;
								break;
							}
							for ( NodeBuildingType NodeBuildingType = NodeBuildingType.SolarShield; NodeBuildingType < NodeBuildingType.Length; NodeBuildingType++ ) {
								if ( this.Buildings[NodeBuildingType] <= 0 )
									continue;
								if ( NodeBuildingType.GetData().HalvesNegativeTrendsOfThis != this.TrendingRCIValue )
									continue;
								trendValue /= 2;
								break;
							}
							if (World.Instance.GameMode == GameModeType.TechRace_EXP2) {
								trendValue *= this.GetRCIImpact(this.TrendingRCIValue, RCIImpact.TechRaceSelfManagementNegative);
							}
						}

						if ( this.TrendingPositive == false )
							trendValue *= -1;
						this.ShiftRCIValue ( this.TrendingRCIValue, trendValue, false );

						// When the trend runs out it is cleared, and a new trend can be picked
						// below in the same month.
						this.TrendRemainingMonths--;
						if ( this.TrendRemainingMonths <= 0 ) {
							this.TrendingRCIValue = RCIBarType.None;
							this.TrendingPositive = false;
							this.TrendRemainingMonths = 0;
						}
					}

					if ( this.TrendingRCIValue == RCIBarType.None ) { //add new TrendingRCIValue
						var viableRCITypes = new List<RCIBarType>();
						// A bar is a candidate unless it is immune in both directions. With no
						// candidates, no trend starts.
						for ( RCIBarType RCIType = RCIBarType.Economic; RCIType < RCIBarType.Length; RCIType++ ) {
							if ( this.GetImmuneToRCINegative ( RCIType ) == false || this.GetImmuneToRCIPositive ( RCIType ) == false )
								viableRCITypes.Add ( RCIType );
						}
						if ( viableRCITypes.Count > 0 ) {
							var chosen = viableRCITypes[Configuration.PermanentRandom.Next ( 0, viableRCITypes.Count )];

							bool chosenTrend;
							// Immunity forces the direction. In tech-race mode, a bar whose
							// displayed value is under 5 trends positive 3 times in 4; otherwise
							// the direction is a coin flip.
							if ( this.GetImmuneToRCINegative ( chosen ) )
								chosenTrend = true;
							else if ( this.GetImmuneToRCIPositive ( chosen ) )
								chosenTrend = false;
							else {
								if (World.Instance.GameMode == GameModeType.TechRace_EXP2 && GetRCIImpact(chosen, RCIImpact.DisplayOnly_LiteralValue) < 5) {
									chosenTrend = Configuration.PermanentRandom.Next(0, 4) != 0;
								}
								else {
									chosenTrend = Configuration.PermanentRandom.NextBool ();
								}
							}
							this.ImmediatelyChangeRCITrend ( chosen, chosenTrend, false );

						}
					}
				}
				if ( this.CurrentDisease != DiseaseType.None )
					this.CurrentDisease.GetData().DoDiseaseMonthLogic ( this, Month );
				// Only an uncontrolled Thoraxian owner keeps a hive queen and runs her mood-swing
				// countdown. Any other owner loses an existing queen at once.
				if ( this.Owner.Type == RaceType.Thoraxian && !Owner.State.IsBetrayalControlledRace && !Owner.State.IsObscuraInvadedRace) {
					if ( this.HiveQueen != null) {
						this.HiveQueenMonthsUntilNextMoodSwing--;
						if ( this.HiveQueenMonthsUntilNextMoodSwing <= 0 )
							this.DoHiveQueenMoodSwingLogic ( false );
					}
				}
				else {
					if ( this.HiveQueen != null )
						DoHiveQueenDeathLogic(false, false);
				}

				if ( this.Owner.Type == RaceType.Thoraxian && !Owner.State.IsBetrayalControlledRace && !Owner.State.IsObscuraInvadedRace ) {

					// While a new queen is awaited, the owner's attitude toward every other race
					// it has met shifts by 2 under the queen-is-dead factor. Installation runs on
					// every month the counter is zero or less.
					if (MonthsUntilNextHiveQueen > 0) {
						World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
							if (race == Owner.State)
								return;
							Owner.State.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.TheQueenIsDead, 2, false);
						});
						this.MonthsUntilNextHiveQueen--;
					}
					if ( this.MonthsUntilNextHiveQueen <= 0 )
						this.DoHiveQueenInstallationLogic ();
				}

				// A Peltian owner gains proxies from influence above 25, capped at 50 of excess.
				// At influence 60 the excess is 35, 0.7 rounds to 1 proxy; at 40 the excess is 15,
				// 0.3 rounds to 0.
				if ( this.Owner.Type == RaceType.Peltian && ( this.Owner.State.CurrentAlliance == AllianceType.None || this.Owner.State.CurrentAlliance == AllianceType.Federation ) && this.Owner.State.IsSpacefaring ) {
					float AmountOfInfluenceGained = this.Owner.State.Influence;
					if ( AmountOfInfluenceGained > 25 ) {
						AmountOfInfluenceGained -= 25;
						if ( AmountOfInfluenceGained > 50 )
							AmountOfInfluenceGained = 50;
						this.PeltianVotingProxies += Mathf.RoundToInt ( AmountOfInfluenceGained / 50 );
					}
				}

				// Leaders whose death month has arrived are replaced in the same tick; for the
				// regent, the log entry comes before the death and installation.
				if ( this.Spokespeltian != null && this.Spokespeltian.SolarMonthWillDieOn <= World.Instance.SolarMonths ) {
					this.DoSpokespeltianDeathLogic ();
					this.DoSpokespeltianInstallationLogic ();
				}
				if ( this.BoarineRegent != null && this.BoarineRegent.SolarMonthWillDieOn <= World.Instance.SolarMonths ) {
					var action = RaceAction.Create ( this.Owner.State, RaceActionType.BoarineRegentDiesFromOldAge );
					action.TargetNode = this;
					action.RelatedRaceType = action.TargetNode.Owner.Type;
					this.Owner.State.PassiveLogAction ( action );
					this.DoBoarineRegentDeathLogic ( false, false );
					this.DoBoarineRegentInstallationLogic ();
				}
				// Every ninth month, warlords face a 1% death chance, or 10% during internal war.
				// On a hit, the prime warlord dies 10% of the time; otherwise a coin flip picks
				// the first or second non-prime.
				if ( this.BurlustWarlords.Count > 0 && Month % 9 == 0 ) {
					int NaturalWarlordDeathRate = 1;
					if (Owner.State.CurrentState == RaceStatus.InternalWar)
						NaturalWarlordDeathRate = 10;
					if ( Configuration.PermanentRandom.Next ( 0, 100 ) < NaturalWarlordDeathRate ) {
						if ( Configuration.PermanentRandom.Next ( 0, 100 ) < 10 )
							this.DoBurlustWarlordDeathLogic ( this.GetPrimeBurlustWarlord (), false, false, true, false );
						else if ( Configuration.PermanentRandom.NextBool () )
							this.DoBurlustWarlordDeathLogic ( this.GetFirstNonPrimeBurlustWarlord (), false, false, true, false );
						else
							this.DoBurlustWarlordDeathLogic ( this.GetSecondNonPrimeBurlustWarlord (), false, false, true, false );
					}
				}

				// The quorum fires only when a positive countdown reaches zero, so a counter
				// already at zero stays idle.
				if ( this.MonthsUntilNextAcutianIndustryQuorum > 0 ) {
					this.MonthsUntilNextAcutianIndustryQuorum--;
					if ( this.MonthsUntilNextAcutianIndustryQuorum <= 0 )
						this.DoAcutianIndustryQuorum ();
				}

				// Uncontrolled owners spend each raw resource surplus. A building is picked only
				// if the node was never sabotaged or was last sabotaged more than 20 months ago,
				// and a resource is skipped entirely while its surplus action is already running.
				if ( this.Owner.State.IsBetrayalControlledRace == false && this.Owner.State.IsObscuraInvadedRace == false ) {
					bool IsSpacefaring = this.Owner.State.IsSpacefaring;
					for ( PlanetRawResourceType PlanetRawResourceType = PlanetRawResourceType.Cesium; PlanetRawResourceType < PlanetRawResourceType.Length; PlanetRawResourceType++ ) {
						NodeBuildingType NodeBuildingTypeToConstruct = NodeBuildingType.None;
						if(this.LastDateSabotaged <= 0 || this.LastDateSabotaged < World.Instance.SolarMonths - 20)
							NodeBuildingTypeToConstruct = this.GetRandomBuyableBuildingForAI ( PlanetRawResourceType, false );
						if ( this.Owner.State.GetHasCurrentActionOfType ( PlanetRawResourceType.GetData().ActionTypeWhenHasSurplus, this ) ) //if it already has one moving, don't interrupt it
							continue;
						// Non-spacefaring races may still launch the three surplus actions listed
						// in the switch.
						bool includeSpacefaringRaces = IsSpacefaring;
						if(includeSpacefaringRaces == false)
						switch (PlanetRawResourceType.GetData().ActionTypeWhenHasSurplus) {
							case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
							case RaceActionType.SurplusCesium_MedicalMiracles:
							case RaceActionType.SurplusPerovskite_EnhancedResearch:
								includeSpacefaringRaces = true;
								break;
						}
						int currentStockpileAmount = this.GetStoredResourceAmount(PlanetRawResourceType);
						// Above 40,000 stored there is a 1-in-1000 chance of the surplus action.
						// Otherwise a chosen building is bought and its AI cost deducted, or,
						// failing that, the action launches once stock reaches twice the largest
						// AI building cost for this resource.
						if ( includeSpacefaringRaces == true && currentStockpileAmount > 40000 && Configuration.PermanentRandom.Next ( 0, 1000 ) == 3 ) {
							var action = RaceAction.Create ( this.Owner.State, PlanetRawResourceType.GetData().ActionTypeWhenHasSurplus );
							action.TargetNode = this;
							this.Owner.State.StartNewAction ( action, BleatType.None );
							action.DoActionJustChosenLogic ();
						}
						else if ( NodeBuildingTypeToConstruct != NodeBuildingType.None ) {
							this.Buildings[NodeBuildingTypeToConstruct]++;
							this.AddToStoredResourceAmount ( PlanetRawResourceType, -NodeBuildingTypeToConstruct.GetData().ResourceCountRequiredForPaidConstruction_AI );
							isRedrawNeeded = true;
						}
						else if (includeSpacefaringRaces == true) {
							if(currentStockpileAmount < NodeBuildingTypeData.MaxBuildingCostPerResource_AI[(int)PlanetRawResourceType]*2) //not enough resources for a building, no need to launch actions
								continue;
							var action = RaceAction.Create(this.Owner.State, PlanetRawResourceType.GetData().ActionTypeWhenHasSurplus);
							action.TargetNode = this;
							this.Owner.State.StartNewAction(action, BleatType.None);
							action.DoActionJustChosenLogic();
						}
					}
				}

				// Spy probes from a race for which this node is no longer a valid target are all
				// withdrawn and resent one by one to random valid targets.
				for ( RaceType RaceType = RaceType.Acutian; RaceType < RaceType.Length; RaceType++ ) {
					int amountOfSPs = this.SpyProbesByRace[RaceType];
					if ( amountOfSPs <= 0 )
						continue;
					if ( this.GetIsValidSpyTarget ( RaceType ) )
						continue;
					this.SpyProbesByRace[RaceType] = 0;
					for ( int i = 0; i < amountOfSPs; i++ )
						RaceType.GetData().State.SendSpyProbeToRandomValidTarget ();
				}

				// Piratical owners gain smugglers from the public-order smuggler-growth impact
				// when it is positive.
				if ( this.Owner.IsNotPiratical == false ) {
					float BribeAmount = this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.SmugglerGrowth );
					if ( BribeAmount > 0 )
						this.Stockpile[StockpileItemType.Smugglers] += BribeAmount;
				}
				this.ReevaluateBudget ( Month );
				// Regent priority is the first match in this chain: low wellbeing leads to
				// defense; a medical trigger or population under half of equilibrium leads to
				// population; then economy, infighting, and finally solar unity.
				if ( this.BoarineRegent != null ) {
					if ( this.GetWellbeingMultiplier () < 0.5f )
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Defense;
					else if ( this.GetRCIImpact ( RCIBarType.Medical, RCIImpact.ProvokesRegentPriority_Population ) != 0 )
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Population;
					else if ( this.GetTotalPopulation ( true ) * 2 < this.GetEquilibriumPopulation () )
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Population;
					else if ( this.GetRCIImpact ( RCIBarType.Economic, RCIImpact.ProvokesRegentPriority_Economy ) != 0 )
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Economy;
					else if ( this.GetRCIImpact ( RCIBarType.PublicOrder, RCIImpact.ProvokesRegentPriority_Infighting ) != 0 )
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Infighting;
					else
						this.BoarineRegent.BoarinePriority = BoarineRegentPriority.SolarUnity;
				}

				// Prisoners and resistance fighters of a race are released as refugees when
				// neither side's attitude toward the other is negative.
				World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
					if (race.TypeData == this.Owner)
						return;
					var total = this.MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Prisoner] + this.MinorityPopulation[race.TypeData.Type][MinorityPopulationType.ResistanceFighter];
					if (total <= 0)
						return;
					if (this.Owner.State.GetAttitude(race.TypeData.Type) < 0)
						return;
					if (race.GetAttitude(this.Owner.Type) < 0)
						return;
					this.MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Prisoner] = 0;
					this.MinorityPopulation[race.TypeData.Type][MinorityPopulationType.ResistanceFighter] = 0;
					this.MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee] += total;
				});

				// A disliking race radicalises one refugee, or an expatriate when no refugees
				// remain, into a resistance fighter with a chance equal to the negative attitude
				// as a percent. At -30 the chance is 30%. Uncontrolled Andor are exempt.
				World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
					if (race.TypeData == this.Owner)
						return;
					if (race.TypeData.Type == RaceType.Andor && !race.IsBetrayalControlledRace && !race.IsObscuraInvadedRace)
						return;
					if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee] <= 0 && !(MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Expatriate] > 0))
						return;
					var RaceAttitude = race.GetAttitude(this.Owner.Type);
					if (RaceAttitude >= 0)
						return;
					if (Configuration.PermanentRandom.Next(0, 100) >= -RaceAttitude)
						return;
					if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee] > 0)
						MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee]--;
					else
						MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Expatriate]--;
					MinorityPopulation[race.TypeData.Type][MinorityPopulationType.ResistanceFighter]++;
				});

				// Mirror of the step above, driven by the owner's attitude: a disliked race's
				// refugee or expatriate is interned as a prisoner. Uncontrolled non-Andor owners
				// only.
				if (this.Owner.Type != RaceType.Andor && !this.Owner.State.IsBetrayalControlledRace && !this.Owner.State.IsObscuraInvadedRace) {
					World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
						if (race.TypeData == this.Owner)
							return;
						if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee] <= 0 && !(MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Expatriate] > 0))
							return;
						var RaceAttitude = this.Owner.State.GetAttitude(race.TypeData.Type);
						if (RaceAttitude >= 0)
							return;
						if (Configuration.PermanentRandom.Next(0, 100) >= -RaceAttitude)
							return;
						if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee] > 0)
							MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Refugee]--;
						else
							MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Expatriate]--;
						MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Prisoner]++;
					});
				}

				// Each race's prisoners may escape and then die, with per-1000 chances. The second
				// roll is skipped if the escape left no prisoners.
				World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
					if (race.TypeData == this.Owner)
						return;
					if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Prisoner] <= 0)
						return;
					if (Configuration.PermanentRandom.Next(0, 1000) < race.TypeData.ChanceOutOf1000OfPOWEscape)
						this.DoOnePOWEscape(race.TypeData.Type);
					if (MinorityPopulation[race.TypeData.Type][MinorityPopulationType.Prisoner] <= 0)
						return;
					if (Configuration.PermanentRandom.Next(0, 1000) < race.TypeData.ChanceOutOf1000OfPOWDying)
						this.DoOnePOWDeath(race.TypeData.Type);
				});
				// Nine or more months without a ground attack frees all prisoners and resistance
				// fighters of the owning race.
				if (World.Instance.SolarMonths - this.SolarDateOfLastGroundAttack >= 9)
					this.FreeAllPrisonersAndResistanceFightersOfTheOwningRace();
			}

			// Events tick on every node, not only major ones: the event's logic runs first, then
			// one month is counted off, and it ends at zero.
			if (this.CurrentEvent != null) {

				this.CurrentEvent.DoEventMonthLogic(this, Month);
				this.CurrentEvent.CurrentEventRemainingMonths--;
				if (this.CurrentEvent.CurrentEventRemainingMonths <= 0) {
					this.EndCurrentEvent(true);
				}
			}
			// Each timed ship-construction and birth-rate effect counts down by one month and
			// stops at zero.
			if (this.HasDoubledShipConstructionRateForXMonths > 0)
				this.HasDoubledShipConstructionRateForXMonths--;
			if (this.HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral > 0)
				this.HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral--;
			if (this.HasHaltedShipConstructionRateForXMonths > 0)
				this.HasHaltedShipConstructionRateForXMonths--;
			if (this.ShipConstructionSpeedQuarteredForXMonths > 0)
				this.ShipConstructionSpeedQuarteredForXMonths--;
			if (this.AllShipProductionShutDownForXMonths > 0)
				this.AllShipProductionShutDownForXMonths--;
			if (this.BirthRateDoubledForXMonths > 0)
				this.BirthRateDoubledForXMonths--;

			// Expired modifiers are removed in place. Stepping i back after RemoveAt keeps the
			// element that slides into the freed index from being skipped.
			for (int i = 0; i < this.Modifiers.Count; i++) {
				this.Modifiers[i].RemainingMonths--;
				if (this.Modifiers[i].RemainingMonths <= 0)
					this.Modifiers.RemoveAt(i--);
			}
			// Building counts changed this month, so the owner's per-cycle figures and hull and
			// shield multipliers are recomputed once rather than after each change.
			if (isRedrawNeeded) {
				this.Owner.State.RecalculatePreCyclePerCycleStuff();
				this.Owner.State.RecalculateHullAndShieldMultipliers(false);
			}
		}
	}
