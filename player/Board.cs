// The Unity player's part: the board's and the game's state machines, the prefabs a level loads and the board as a screen shows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belsavel.Core;
using Belsavel.Game;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// The board's Animator: "Reset" (default; leaves for Idle at its exit time) and one state per AppBoardState behaviour, each entered by the trigger of its name.
		internal static readonly Type[] BoardStates =
		{
			typeof(AppBoardStateIdle), typeof(AppBoardStateSwapping), typeof(AppBoardStateSpecialSwap), typeof(AppBoardStateMatching),
			typeof(AppBoardStateRemoving), typeof(AppBoardStatePostRemovalAnimations), typeof(AppBoardStateScattering),
			typeof(AppBoardStateBurrowRemoving), typeof(AppBoardStateSplitting), typeof(AppBoardStateFalling),
			typeof(AppBoardStateAutoActivateControllables), typeof(AppBoardStateAutoActivateSpecials), typeof(AppBoardStateBurrowReinforcing),
			typeof(AppBoardStateAutoActivateChargeables), typeof(AppBoardStateConveyorBelt), typeof(AppBoardStateBossToss),
			typeof(AppBoardStateSpread), typeof(AppBoardStateEndGameBonus), typeof(AppBoardStateReshuffling)
		};

		// The game's Animator: Paused is the entry state.
		internal static readonly Type[] GameStates =
		{
			typeof(AppGameStatePaused), typeof(AppGameStatePlaying), typeof(AppGameStateUpsell), typeof(AppGameStateEndGameBonus),
			typeof(AppGameStateWon), typeof(AppGameStateLost)
		};

		/// <summary>
		/// Name of the board Animator's default state. BuildBoard adds it and State lists it after
		/// every behaviour state, so a board still in its reset phase reads as "Reset" rather than
		/// "none".
		/// </summary>
		public const string ResetState = "Reset";

		/// <summary>
		/// Adds the board's states to the board Animator, then the game's states to the game
		/// object's Animator. It also hooks goal counting to each puzzle-game update and gives the
		/// background controller its renderer.
		/// </summary>
		static partial void BuildBoard(GameObject game, GameObject boardController)
		{
			Animator board = boardController.GetComponent<Animator>();
			// The Reset state carries only ExitTime. Nothing in the game fires a trigger to leave
			// it, so ExitTime's Idle trigger is what moves the board on.
			Host.AddAnimatorState(board, ResetState, ScriptableObject.CreateInstance<ExitTime>());
			foreach (Type state in BoardStates)
			{
				// Each state is named by the type's static stateName field. The cast needs every
				// listed type to derive from StateMachineBehaviour; otherwise it throws
				// InvalidCastException here.
				Host.AddAnimatorState(board, StateName(state), (StateMachineBehaviour)ScriptableObject.CreateInstance(state));
			}
			// No source state is passed, so this transition is defined by the swapping state's
			// name and its autoplay trigger alone.
			Host.AddAnimatorTransition(board.runtimeAnimatorController, null, AppBoardStateSwapping.stateName, AppBoardStateSwapping.autoPlayStateTrigger);
			// Removing before adding keeps a single CountGoal subscription when BuildBoard runs
			// again. Removing a delegate that was never added leaves the event unchanged.
			AppGameController.OnGameControllerPuzzleGameUpdated -= Screen.CountGoal;
			AppGameController.OnGameControllerPuzzleGameUpdated += Screen.CountGoal;
			Animator states = game.GetComponent<Animator>();
			foreach (Type state in GameStates)
			{
				Host.AddAnimatorState(states, StateName(state), (StateMachineBehaviour)ScriptableObject.CreateInstance(state));
			}

			// The board controller needs a parent with a "BoardBackground" child. If either is
			// missing, this line throws NullReferenceException.
			GameObject background = boardController.transform.parent.Find("BoardBackground").gameObject;
			background.GetComponent<AppBackgroundController>().backgroundRenderer = Child(background, "Background").AddComponent<MeshRenderer>();
		}

		/// <summary>
		/// Reads the type's public static field "stateName" through reflection. A type without that
		/// field makes GetField return null and this call throw; a field that is not a string fails
		/// the cast.
		/// </summary>
		internal static string StateName(Type state)
		{
			return (string)state.GetField("stateName").GetValue(null);
		}

		// The tiles' visuals by the names AppConstants.TilePrefabs gives, the overlays and slot properties the code names, and the board's animations and effects by their AssetRegistry keys.
		private static readonly string[] TileVisuals =
		{
			"tile_color1", "tile_color2", "tile_color3", "tile_color4", "tile_color5", "tile_color6", "tile_firework", "tile_typedestroyer",
			"tile_breakable", "tile_chargeable", "tile_pinata", "tile_splitter", "tile_spreadable", "tile_control", "tile_deadweight", "tile_burrow",
			"tile_spreadableplus", "tile_fireworkpad", "tile_drop1", "tile_drop2", "tile_drop3", "tile_drop4",
			"blaster_idle_h", "blaster_idle_v", "blaster_idle_x", "glass", "trapped", "wall", "chain", "drop_target", "conveyor_belt_section",
			"HINT", "BOSS_TARGET", "COLLECT_TRAIL_0", "COLLECT_TRAIL_FISH", "ROCKET_TRAIL", "RAINBOW_TRAIL", "FlyingTileImage"
		};

		// Effects that end by themselves (OneShotParticle).
		private static readonly string[] Effects =
		{
			"PIECE_MATCH_1", "PIECE_MATCH_2", "PIECE_MATCH_3", "PIECE_MATCH_4", "PIECE_MATCH_5", "PIECE_MATCH_6",
			"PINATA_1_POP", "PINATA_2_POP", "PINATA_3_POP", "PINATA_4_POP", "PINATA_5_POP", "PINATA_6_POP",
			"BREAKABLE_POP", "CHARGEABLE_POP", "SPLITTER_POP", "SPREADABLE_PLUS_POP", "BURROW_BREAK", "ICE_BREAK", "GOOP_TRAPPED", "RAINBOW_POP",
			"ROCKET_BOOM", "BOSS_TARGET_CLEAR", "CHAIN_BREAK_H", "CHAIN_BREAK_V", "CHAIN_BREAK_LOCK", "CROSS_BLASTER_CROSS_BLASTER", "CROSS_BLASTER_LINE_BLASTER",
			"DOUBLE_RAINBOW_H", "DOUBLE_RAINBOW_V", "wall_frag_h", "wall_frag_v", "wall_frag_h_1st", "wall_frag_v_1st",
			"drop_ingredient1_splash", "drop_ingredient2_splash", "drop_ingredient3_splash", "drop_ingredient4_splash"
		};

		/// <summary>
		/// Registers a builder for each prefab, either by resource path or by the names the board
		/// code asks for. No object is built until the builder is called.
		/// </summary>
		static partial void RegisterBoardPrefabs()
		{
			Host.RegisterPrefab("Prefabs/TileSlot", BuildTileSlot);
			Host.RegisterPrefab("Prefabs/TileBorder", BuildTileBorder);
			foreach (string name in TileVisuals)
			{
				// Since C# 5, each foreach pass has its own name variable. Each lambda therefore
				// builds its own entry's name, not the last one in the list.
				RegisterNamedPrefab(name, () => Quad(name));
			}
			foreach (string name in Effects)
			{
				RegisterNamedPrefab(name, () => Effect(name));
			}
			RegisterNamedPrefab("ROW_BLASTER_ARM", BuildBlasterArm);
			RegisterNamedPrefab("tile_burrow_critter", BuildBurrowCritter);
			RegisterTutorialPrefabs();
			RegisterCharacterPrefabs();
			RegisterNamedPrefab("END_GAME_BONUS_TRAIL", () => new GameObject("END_GAME_BONUS_TRAIL", typeof(RectTransform)));
			foreach (string name in new[] { "ThrownObstacleImage", "FlyingFishImage" })
			{
				// This has the same per-iteration capture as above, so two distinct builders are
				// registered.
				RegisterNamedPrefab(name, () => new GameObject(name, typeof(RectTransform), typeof(UnityEngine.UI.Image)));
			}
		}

		/// <summary>
		/// Creates a bare visual: a MeshFilter and MeshRenderer with no mesh or material assigned.
		/// Tile visuals, effects and the blaster's spike all start from it.
		/// </summary>
		private static GameObject Quad(string name)
		{
			GameObject quad = new GameObject(name);
			quad.AddComponent<MeshFilter>();
			quad.AddComponent<MeshRenderer>();
			return quad;
		}

		private static GameObject Effect(string name)
		{
			GameObject effect = Quad(name);
			// The particle system lives on a child named "Particles" with a half-second duration.
			// The root gets OneShotParticle, which the list above relies on to end the effect.
			Child(effect, "Particles").AddComponent<ParticleSystem>().duration = 0.5f;
			effect.AddComponent<OneShotParticle>();
			return effect;
		}

		// The arm a line blaster sends along its row or column.
		private static GameObject BuildBlasterArm()
		{
			GameObject arm = new GameObject("ROW_BLASTER_ARM");
			BlasterController blaster = arm.AddComponent<BlasterController>();
			GameObject spike = Quad("SnowSpike");
			// With worldPositionStays false, the spike keeps its zero local transform and sits at
			// the arm's origin.
			spike.transform.SetParent(arm.transform, false);
			// Serialize writes these private fields by name, so renaming "_snowSpike" or "_speed"
			// in BlasterController would break them.
			Serialize(blaster, "_snowSpike", spike);
			Serialize(blaster, "_speed", 20f);
			Child(arm, "Trail").AddComponent<ParticleSystem>().gameObject.AddComponent<ParticleSystemRenderer>();
			return arm;
		}

		// The critter over a burrow: its first child holds the goo it spreads onto each neighbour (spread0-8 by the neighbour's index in the 3x3 around it), and its Animator a state per trigger TilePrimaryPropertyBurrow sets.
		private static GameObject BuildBurrowCritter()
		{
			GameObject critter = new GameObject("tile_burrow_critter");
			GameObject spreads = Child(critter, "Spreads");
			// The nine cells of the 3x3 are numbered row by row, 0-2, 3-5 and 6-8. Index 4 is the
			// middle cell, the critter's own, so it gets no spread quad; spread0 through spread8
			// cover the eight neighbours.
			foreach (int i in new[] { 0, 1, 2, 3, 5, 6, 7, 8 })
			{
				Quad("spread" + i).transform.SetParent(spreads.transform, false);
			}
			Animator animator = critter.AddComponent<Animator>();
			foreach (string state in new[] { "Idle", "Godmode", "Spread", "Leave", "Die" })
			{
				// These five states get no behaviour, so the triggers only change which state the
				// Animator is in.
				Host.AddAnimatorState(animator, state);
			}
			return critter;
		}

		private static GameObject BuildTileSlot()
		{
			GameObject slot = new GameObject("TileSlot");
			TileSlot tileSlot = slot.AddComponent<TileSlot>();
			tileSlot.boardBackground = Child(slot, "Background").AddComponent<MeshRenderer>();
			// Builds four background materials named slot_background_0 to slot_background_3, with
			// no shader. Their array index is the one the slot picks a background by.
			tileSlot.boardBackgroundMaterials = Enumerable.Range(0, 4).Select(i => new Material((Shader)null) { name = "slot_background_" + i }).ToArray();
			// Serialize sets the private "_tutorialOverlay" field by name, as with the blaster's
			// fields.
			Serialize(tileSlot, "_tutorialOverlay", Child(slot, "TutorialOverlay").AddComponent<MeshRenderer>());
			return slot;
		}

		private static GameObject BuildTileBorder()
		{
			// The BorderTile component sits on the root and its visual on a "Quad" child, laid out
			// like Quad but one level down.
			GameObject border = new GameObject("TileBorder");
			border.AddComponent<BorderTile>();
			GameObject quad = Child(border, "Quad");
			quad.AddComponent<MeshFilter>();
			quad.AddComponent<MeshRenderer>();
			return border;
		}

		// A state without a behaviour of the game's own that moves on to Idle when its time is up, as the board's Reset state does.
		private class ExitTime : StateMachineBehaviour
		{
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				// normalizedTime counts whole plays plus a fraction, so 1.3 means one full play
				// and 30% of the next. From the first full play on, the Idle trigger is set on
				// every update until the Animator leaves this state.
				if (stateInfo.normalizedTime >= 1f)
				{
					animator.SetTrigger(AppBoardStateIdle.stateName);
				}
			}
		}
	}

	public static partial class Screen
	{
		/// <summary>
		/// The win condition last counted. A different instance means a new goal, and CountGoal
		/// restarts its totals.
		/// </summary>
		private static IAppWinCondition _goal;
		/// <summary>
		/// Goal total so far: the original amount plus every rise in the remaining amount seen
		/// since then.
		/// </summary>
		private static int _goalTotal;
		/// <summary>
		/// Remaining amount at the last count, compared on the next count to find a rise.
		/// </summary>
		private static int _goalLeft;
		/// <summary>
		/// Mark looks up every primary type other than Colored and Special here. A type with no
		/// entry makes Mark throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<TilePrimaryPropertyType, string> PrimaryMarks = new Dictionary<TilePrimaryPropertyType, string>
		{
			{ TilePrimaryPropertyType.DropIngredient, "i" }, { TilePrimaryPropertyType.Breakable, "b" }, { TilePrimaryPropertyType.Chargeable, "h" },
			{ TilePrimaryPropertyType.Pinata, "p" }, { TilePrimaryPropertyType.Splitter, "s" }, { TilePrimaryPropertyType.Spreadable, "w" },
			{ TilePrimaryPropertyType.SpreadablePlus, "W" }, { TilePrimaryPropertyType.Control, "k" }, { TilePrimaryPropertyType.Deadweight, "d" },
			{ TilePrimaryPropertyType.Burrow, "u" }, { TilePrimaryPropertyType.FireworkPad, "f" }
		};
		/// <summary>
		/// Letters for special tiles. Mark adds the tile's colour number after the letter.
		/// </summary>
		private static readonly Dictionary<SpecialTileType, string> SpecialMarks = new Dictionary<SpecialTileType, string>
		{
			{ SpecialTileType.RowBlaster, "R" }, { SpecialTileType.ColumnBlaster, "C" }, { SpecialTileType.CrossBlaster, "X" }, { SpecialTileType.Firework, "F" },
			{ SpecialTileType.TypeDestroyer, "T" }
		};
		/// <summary>
		/// Mark appends one letter per slot property in enum order. Any property with no entry here
		/// throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<TileSlotPropertyType, string> SlotMarks = new Dictionary<TileSlotPropertyType, string>
		{
			{ TileSlotPropertyType.Glass, "g" }, { TileSlotPropertyType.Trapped, "t" }, { TileSlotPropertyType.WallRight, "|" }, { TileSlotPropertyType.WallTop, "^" },
			{ TileSlotPropertyType.Chain, "c" }, { TileSlotPropertyType.DropTarget, "v" }
		};

		// The board during a level: one mark per slot (its tile, then its slot properties), with the moves, score, stars and goal.
		static partial void LookBoard(StringBuilder text)
		{
			// The game controller is only looked up while an active board controller exists. With
			// no board, no level data or no win condition, nothing is written.
			AppBoardController controller = BoardController();
			AppGameController game = controller != null ? GameObject.FindGameObjectWithTag("GameController").GetComponent<AppGameController>() : null;
			if (game == null || game.PuzzleGame.levelData == null || game.PuzzleGame.WinCondition == null)
			{
				return;
			}
			AppPuzzleGame puzzle = game.PuzzleGame;
			text.AppendLine("board: level " + puzzle.levelData.LevelData.levelId + ", moves left " + puzzle.movesLeft + ", score " + puzzle.ScoreCalculator.Score
				+ ", stars " + puzzle.ScoreCalculator.Stars + " (targets " + string.Join(" ", puzzle.levelData.appLevel.targetScores) + ")"
				+ ", board " + State(controller.GetComponent<Animator>(), Scenes.BoardStates) + ", game " + State(game.GetComponent<Animator>(), Scenes.GameStates));
			IAppWinCondition goal = puzzle.WinCondition;
			// Counting here keeps the total current even if no update event has fired since the
			// level began.
			CountGoal();
			// Done is the total minus what remains. For example, 20 original plus 3 from spreading
			// gives 23; with 10 left this reads "13 of 23". A recipe's quantity is appended only
			// when it is zero or more.
			text.AppendLine("goal: " + puzzle.GetLevelType() + ", " + (_goalTotal - goal.WinConditionRemaining()) + " of " + _goalTotal
				+ (goal.ReachedGoal() ? ", reached" : ", left " + string.Join(", ", goal.RecipeAmounts.Select(r => Describe(r) + (goal.QuantityForRecipeAmountMessage(r) >= 0 ? " x" + goal.QuantityForRecipeAmountMessage(r) : "")))));
			AppPuzzleBoard board = (AppPuzzleBoard)controller.Board;
			// Three spaces line up with the row labels, which are padded to 3 characters. Every
			// cell, header included, is padded to 4.
			text.Append("   ");
			for (int x = 0; x < board.Width; x++)
			{
				text.Append(x.ToString().PadRight(4));
			}
			text.AppendLine();
			for (int y = 0; y < board.Height; y++)
			{
				text.Append(y.ToString().PadRight(3));
				for (int x = 0; x < board.Width; x++)
				{
					// Each mark is at most a few characters, so the 4-wide pad keeps columns
					// aligned. Longer marks push the rest of the row right.
					text.Append(Mark(board.SlotAtPosition<TileSlot>(x, y)).PadRight(4));
				}
				text.AppendLine();
			}
			LookObstacles(board, text);
			LookHint(board, text);
			LookTutorial(board, text);
			LookCharacter(text);
			// The legend repeats the three mark tables and Mark's fixed symbols, so it must change
			// with them.
			text.AppendLine("marks: 1-6 colour; R/C/X row/column/cross blaster, F firework, T type destroyer (+colour); i ingredient, b breakable, h chargeable, p pinata, s splitter, w/W spreadable(+), k control, d deadweight, u burrow, f firework pad; slot: g glass, t trapped, | wall right, ^ wall top, c chain, v drop target; # blocked, o hole, . empty");
		}

		// Each obstacle's count or state (layers, charge, stage, hitpoints, critter), then the chain locks' counts.
		private static void LookObstacles(AppPuzzleBoard board, StringBuilder text)
		{
			List<string> states = new List<string>();
			for (int y = 0; y < board.Height; y++)
			{
				for (int x = 0; x < board.Width; x++)
				{
					TileSlot slot = board.SlotAtPosition<TileSlot>(x, y);
					// TileState returns null for tiles with no counter. In that case the slot
					// appears only if one of its properties adds a count.
					string state = slot.TileObject != null && slot.TileObject.PrimaryProperty != null ? TileState(slot.TileObject) : null;
					// Properties are walked in enum-key order, so the text for a slot is stable
					// between looks.
					foreach (KeyValuePair<TileSlotPropertyType, TileSlotProperty> property in slot.properties.OrderBy(p => p.Key))
					{
						TileSlotPropertyGlass glass = property.Value as TileSlotPropertyGlass;
						TileSlotPropertyTrapped trapped = property.Value as TileSlotPropertyTrapped;
						TileSlotPropertyWall wall = property.Value as TileSlotPropertyWall;
						// Only glass, trapped and wall properties give a count; a permanent wall
						// gives "permanent". Every other property leaves count null and is
						// skipped.
						string count = glass != null ? glass.message.count.ToString() : trapped != null ? trapped.message.count.ToString() : wall != null ? (wall.message.permanent ? "permanent" : wall.message.count.ToString()) : null;
						// Each count is joined with ", ". A breakable at 2 under one glass layer
						// reads "breakable 2, Glass 1".
						state = count == null ? state : (state == null ? "" : state + ", ") + property.Key + " " + count;
					}
					if (state != null)
					{
						states.Add("(" + x + "," + y + ") " + state);
					}
				}
			}
			// Chain locks are stored by colour and then by lock, so both levels are flattened to
			// list every lock once.
			foreach (ChainLock chainLock in board.colorToChainLocksMap.Values.SelectMany(locks => locks.Values))
			{
				states.Add("(" + chainLock.message.x + "," + chainLock.message.y + ") lock " + chainLock.message.color + " " + chainLock.message.count);
			}
			if (states.Count > 0)
			{
				text.AppendLine("obstacles: " + string.Join("; ", states));
			}
		}

		// The goal's current total: the level's amount, grown by what the game adds to it (the spreadables that spread), counted at each update of the puzzle game.
		internal static void CountGoal()
		{
			// This finds the win condition through the AppPuzzleGame component on the tagged
			// object. It returns quietly while no game or win condition exists.
			GameObject game = GameObject.FindGameObjectWithTag("GameController");
			IAppWinCondition goal = game != null ? game.GetComponent<AppPuzzleGame>().WinCondition : null;
			if (goal == null)
			{
				return;
			}
			if (goal != _goal)
			{
				_goal = goal;
				// A new goal starts both the total and the last remaining amount at the level's
				// original amount.
				_goalTotal = _goalLeft = goal.OriginalWinConditionAmount();
			}
			// Only a rise in what remains grows the total; progress lowers the remaining amount
			// and is ignored. For example, with total 20 and 15 left, 18 left gives total 23; then
			// 12 left leaves it at 23.
			_goalTotal += Math.Max(0, goal.WinConditionRemaining() - _goalLeft);
			_goalLeft = goal.WinConditionRemaining();
		}

		// The slots whose tiles show the hint (the suggested match, shown after the board has idled).
		private static void LookHint(AppPuzzleBoard board, StringBuilder text)
		{
			List<string> slots = new List<string>();
			for (int y = 0; y < board.Height; y++)
			{
				for (int x = 0; x < board.Width; x++)
				{
					Tile tile = board.SlotAtPosition<TileSlot>(x, y).TileObject;
					// Only tiles whose state is currently Hint are listed. When no hint is shown,
					// the line is left out.
					if (tile != null && tile.TileState == Tile.State.Hint)
					{
						slots.Add("(" + x + "," + y + ")");
					}
				}
			}
			if (slots.Count > 0)
			{
				text.AppendLine("hint: " + string.Join(" ", slots));
			}
		}

		/// <summary>
		/// Gives a counter or stage for the primary types that have one. Every other type, Colored
		/// and Special included, yields null.
		/// </summary>
		private static string TileState(Tile tile)
		{
			switch (tile.PrimaryProperty.PropertyType())
			{
				case TilePrimaryPropertyType.Breakable: return "breakable " + tile.PrimaryPropertyForType<TilePrimaryPropertyBreakable>().message.count;
				case TilePrimaryPropertyType.Chargeable: return "chargeable " + tile.PrimaryPropertyForType<TilePrimaryPropertyChargeable>().message.charge;
				case TilePrimaryPropertyType.Pinata: return "pinata stage " + tile.PrimaryPropertyForType<TilePrimaryPropertyPinata>().message.stage;
				case TilePrimaryPropertyType.Splitter: return "splitter " + tile.PrimaryPropertyForType<TilePrimaryPropertySplitter>().message.hitpoints;
				case TilePrimaryPropertyType.SpreadablePlus: return "spreadable-plus layer " + tile.PrimaryPropertyForType<TilePrimaryPropertySpreadablePlus>().SpreadablePlusCurrentLayer();
				case TilePrimaryPropertyType.Control: return "control " + tile.PrimaryPropertyForType<TilePrimaryPropertyControl>().message.state;
				case TilePrimaryPropertyType.Burrow: return "burrow " + tile.PrimaryPropertyForType<TilePrimaryPropertyBurrow>().State;
				case TilePrimaryPropertyType.FireworkPad: return "firework pad " + tile.PrimaryPropertyForType<TilePrimaryPropertyFireworkPad>().GetState();
				default: return null;
			}
		}

		private static string Mark(TileSlot slot)
		{
			// A blocked slot shows only "#", whatever tile or properties it has.
			if (slot.SlotType == TileSlot.Type.Blocked)
			{
				return "#";
			}
			// This is the fallback mark for a slot without a tile having a primary property: "o"
			// for a hole, "." otherwise.
			string mark = slot.SlotType == TileSlot.Type.Hole ? "o" : ".";
			Tile tile = slot.TileObject;
			if (tile != null && tile.PrimaryProperty != null)
			{
				TilePrimaryPropertyType type = tile.PrimaryProperty.PropertyType();
				// The colour is written as its enum's integer value; Tile.Color.None writes
				// nothing.
				string color = tile.TileColor == Tile.Color.None ? "" : ((int)tile.TileColor).ToString();
				// A coloured tile shows only its number. A special tile shows its letter then
				// colour, so a row blaster of colour 3 is "R3". Other types show their letter, so
				// an uncoloured breakable is "b".
				mark = type == TilePrimaryPropertyType.Colored ? color
					: type == TilePrimaryPropertyType.Special ? SpecialMarks[tile.PrimaryPropertyForType<TilePrimaryPropertySpecial>().message.specialType] + color
					: PrimaryMarks[type] + color;
			}
			// Glass with no layers left is skipped. Other properties are appended in enum order,
			// so colour 2 under glass with a chain could read "2gc".
			foreach (TileSlotPropertyType property in slot.properties.Keys.Where(p => p != TileSlotPropertyType.Glass || slot.Property<TileSlotPropertyGlass>(p).message.count > 0).OrderBy(p => p))
			{
				mark += SlotMarks[property];
			}
			return mark;
		}

		private static string Describe(RecipeAmountMessage recipe)
		{
			// A slot-property goal is named by the property, with the glass type added for glass.
			if (recipe.tileSlotPropertyType != TileSlotPropertyType.None)
			{
				return recipe.tileSlotPropertyType + (recipe.tileSlotPropertyType == TileSlotPropertyType.Glass ? " " + recipe.glassType : "");
			}
			if (recipe.tilePrimaryPropertyType == TilePrimaryPropertyType.DropIngredient)
			{
				return "ingredient " + recipe.dropIngredientType;
			}
			// A coloured goal is named by colour alone. Other primary types show their type, plus
			// the colour when there is one.
			return recipe.tilePrimaryPropertyType == TilePrimaryPropertyType.Colored ? recipe.tileColor.ToString()
				: recipe.tilePrimaryPropertyType + (recipe.tileColor == Tile.Color.None ? "" : " " + recipe.tileColor);
		}

		private static string State(Animator animator, Type[] states)
		{
			// Checks layer 0's current state against each behaviour state's name, then against
			// Reset. It returns the first match, or "none".
			return states.Select(Scenes.StateName).Concat(new[] { Scenes.ResetState }).FirstOrDefault(s => animator.GetCurrentAnimatorStateInfo(0).IsName(s)) ?? "none";
		}

		private static AppBoardController BoardController()
		{
			GameObject board = GameObject.FindGameObjectWithTag("BoardController");
			// Returns null when no object has the tag or when that object is inactive in the
			// hierarchy.
			return board != null && board.activeInHierarchy ? board.GetComponent<AppBoardController>() : null;
		}

		// The screen point of a board slot's centre, as a finger touches it; null off the board or outside a level.
		public static Vector2? SlotPoint(int column, int row)
		{
			AppBoardController controller = BoardController();
			// A slot lookup outside the board or outside a level leads to null here rather than a
			// point.
			TileSlot slot = controller != null ? controller.Board.SlotAtPosition<TileSlot>(column, row) : null;
			if (slot == null || Camera.main == null)
			{
				return null;
			}
			// The slot's world position is projected through the main camera. The depth coordinate
			// is dropped, keeping only screen x and y.
			Vector3 point = Camera.main.WorldToScreenPoint(slot.WorldPosition());
			return new Vector2(point.x, point.y);
		}
	}
}
