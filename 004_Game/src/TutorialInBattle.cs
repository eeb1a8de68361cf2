/*
 * Runs a one-time scripted first move in battle when the player's tutorial state is None. It waits
 * for the session and the bot's computed move, then replays that move on a scratch copy of the
 * field to find which runes would match. Their visuals move onto a separate layer while a dark
 * toner fades in. The player then either dismisses the tutorial panel or performs the move through
 * TutorialControls. Afterwards the toner fades out, layers are restored and OnDestroyEvent fires.
 * Without controls, the move is tapped in for the player before the object destroys itself.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Game.Battle;
using static Game.Battle.BotLogic;
using Game.Battle.Visual;
using Game.Common;
using Game.Settings;

using UnityEngine;
using UnityEngine.UI;

#endregion

public sealed class TutorialInBattle : SingletonMonoBehaviour<TutorialInBattle> {
    #region Fields

    [SerializeField]
    private string tutLocTag = "tutbattleone";

    private const float TONER_ALPHA = 0.7f;
    private const float TONER_ANIMATION_LENGTH = 0.5f;

    /// <summary>
    /// Invoked once just before the object is destroyed at the end of the tutorial. It defaults to
    /// a no-op so it can be called without a null check.
    /// </summary>
    public Action OnDestroyEvent = () => { };

    [SerializeField, Layer]
    private int layer;
    [SerializeField]
    private Camera camera;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Image toner;

    [SerializeField]
    private List<string> tutBattleTag;

    [SerializeField]
    private TutorialControls controls;

    #endregion

    #region Properties

    public Camera Camera {
        get { return this.camera; }
    }

    public Canvas Canvas {
        get { return this.canvas; }
    }

    public int Layer {
        get { return this.layer; }
    }

    #endregion

    #region Methods

    protected override void Awake() {
        base.Awake();

        // The tutorial teaches the first tutorial battle only; in any other state it does not run.
        if (Local.PlayerProgress.Instance.Tutorial.CurrentState != Tutorial.State.FirstBattle) {
            Destroy(gameObject);
            return;
        }
        StartCoroutine(ShowTutorial());
    }

    private IEnumerator ShowTutorial() {
        while (StateManager.IsSwitching) {
            yield return null;
        }
        while (SingletonBehaviour<Session>.Instance == null || SingletonBehaviour<Session>.Instance.Status == Session.GameStatus.Loading) {
			yield return null;
		}

        // The bot's computed move is the one the tutorial teaches, so nothing proceeds until it
        // exists.
        PlayerControls player = SingletonBehaviour<Session>.Instance.Player;
        while (player.BotInfo.ComputedMove == null) {
            yield return null;
        }

		yield return new WaitForSeconds(TONER_ANIMATION_LENGTH);

        BotInfo.MoveInfo move = player.BotInfo.ComputedMove;
		// A scratch field copied from the session field lets the move be tried and matches
		// detected without touching the live board.
		Match3.Field.Field field = new Match3.Field.Field(SingletonBehaviour<FieldSettings>.Instance.Width, SingletonBehaviour<FieldSettings>.Instance.Height, true);
		field.Generate(SingletonBehaviour<Session>.Instance.Field);
		field.SwapRunes(field.GetCell(move.From.X, move.From.Y), field.GetCell(move.To.X, move.To.Y));

		List<Match3.Mechanics.Combination> combos;
		List<Match3.Field.Cell> cells;
		field.Mechanics.Detect(out combos, out cells);
		// The scratch field has the two runes swapped. A match found at move.From's coordinates is
		// made by the rune that sits at move.To on the live board, and the reverse. Those cells
		// are mapped back before highlighting, and Contains keeps each cell once when combinations
		// overlap.
		List<Match3.Field.Cell> highlightCells = new List<Match3.Field.Cell>();
		for (int i = 0, j = combos.Count; i < j; ++i) {
			Match3.Field.Cell[] c = combos[i].Cells;
			for (int k = 0, l = c.Length; k < l; ++k) {
				Match3.Field.Cell cell;
				if (c[k].X == move.From.X && c[k].Y == move.From.Y) {
					cell = move.To;
				} else if (c[k].X == move.To.X && c[k].Y == move.To.Y) {
					cell = move.From;
				} else {
					cell = SingletonBehaviour<Session>.Instance.Field.GetCell(c[k].X, c[k].Y);
				}
				if (!highlightCells.Contains(cell)) {
					highlightCells.Add(cell);
				}
			}
		}
		// Cells reported separately by Detect are mapped and deduplicated the same way.
		for (int i = 0, j = cells.Count; i < j; ++i) {
			Match3.Field.Cell cell;
			if (cells[i].X == move.From.X && cells[i].Y == move.From.Y) {
				cell = move.To;
			} else if (cells[i].X == move.To.X && cells[i].Y == move.To.Y) {
				cell = move.From;
			} else {
				cell = SingletonBehaviour<Session>.Instance.Field.GetCell(cells[i].X, cells[i].Y);
			}
			if (!highlightCells.Contains(cell)) {
				highlightCells.Add(cell);
			}
		}

		// visuals and layers are parallel lists, so each rune's original layer can be restored by
		// index after the fade-out.
		List<RuneVisual> visuals = new List<RuneVisual>();
		List<int> layers = new List<int>();
		for (int i = 0, j = highlightCells.Count; i < j; ++i) {
			RuneVisualMultiton instance = MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(highlightCells[i].Rune);
			if (instance != null && instance.Rune != null) {
				visuals.Add(instance.Rune);
				layers.Add(instance.Rune.gameObject.layer);
				SetLayer(instance.Rune.gameObject, layer);
			}
		}

		yield return StartCoroutine(TonerFade(0f, TONER_ALPHA));

        bool showed = false;

        // Without controls, finishing the panel sets showed. With controls, the player's move sets
        // it instead and panel input is disabled.
        TutorialPanel.ShowBottom(controls == null ? () => { showed = true; } : (Action)null,
                                 tutBattleTag, null, false, TutorialPanel.TutorialActionType.onEnd);
        if (controls != null) {
            controls.OnMove += () => { showed = true; };
            controls.From = move.From;
            controls.To = move.To;
            controls.Enabled = true;

            TutorialPanel.DisableInput();
        }

        TutorialPanel.TurnOffFullScreenBlocker();

        while (!showed) {
            yield return null;
        }
        // The hide callback resets showed, so the later wait on showed lasts until the panel has
        // finished hiding.
        TutorialPanel.Hide(() => {
            showed = false;
        });

		yield return StartCoroutine(TonerFade(TONER_ALPHA, 0f));
		for(int i = 0, j = visuals.Count; i < j; ++i) {
			SetLayer(visuals[i].gameObject, layers[i]);
		}
		while (showed) {
			yield return null;
		}

        OnDestroyEvent();
        yield return null;

        // Without controls, the move is made for the player by tapping the source cell and then
        // the target cell.
        if (controls == null) {
            SingletonBehaviour<Session>.Instance.Player.TapOnCell(move.From);
            SingletonBehaviour<Session>.Instance.Player.TapOnCell(move.To);
        }

        Destroy(gameObject);
    }

	/// <summary>
	/// Uses unscaled time so the fade runs even when the time scale is zero, and finishes by
	/// setting the exact target alpha.
	/// </summary>
	private IEnumerator TonerFade(float from, float to) {
		if (toner == null) {
			yield break;
		}
		float time = 0f;
		while ((time += Time.unscaledDeltaTime) < TONER_ANIMATION_LENGTH) {
            yield return null;
			toner.color = new Color(0f, 0f, 0f, CalcTonerAlpha(from, to, time / TONER_ANIMATION_LENGTH));
		}
		toner.color = new Color(0f, 0f, 0f, to);
	}

	/// <summary>
	/// Recurses through all children so a rune's whole hierarchy changes layer.
	/// </summary>
	private void SetLayer(GameObject go, int layer) {
		go.layer = layer;
		foreach (Transform tr in go.transform) {
			SetLayer(tr.gameObject, layer);
		}
	}

	/// <summary>
	/// Cosine ease between from and to, with weight clamped to 0..1. Example: from 0 to 0.7 at
	/// weight 0.5 gives 0.7 * (1 - cos(π/2)) * 0.5 = 0.35, and weight 0.25 gives about 0.10.
	/// </summary>
	private float CalcTonerAlpha(float from, float to, float weight) {
		return from + (to - from) * (1f - Mathf.Cos(Mathf.Clamp01(weight) * Mathf.PI)) * 0.5f;
	}

    #endregion
}
