/*
 * Drives each grass position's regrow countdown from the saved grasses list. Refresh hides a grass
 * whose left_time is positive and gives it a repeating one-second LeanTween call. That call counts
 * down and then plays the grow effect through EffectsManager; a grass with no time left is shown
 * at once. Before the tutorial reaches HelpOver, every listed grass is only hidden. State for each
 * position lives in a dictionary keyed by pos and is reset when the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrassLauncher : MonoBehaviour
{

    /// <summary>
    /// Countdown state for one position. _uniqueId is -1 while no timer runs. _animPlaying is true
    /// from the end of the countdown until the grow effect completes; while it is set, Refresh only
    /// updates _pos.
    /// </summary>
    private class Grass
    {
        private int _uniqueId = -1;
        private string _pos;
        private int _seconds;
        private bool _animPlaying;

        public void Refresh(string pos, int seconds)
        {
            _pos = pos;
            if (!_animPlaying)
            {
                _seconds = seconds;
                // Any earlier timer is cancelled first, so a position never has two ticking
                // countdowns, and a grass shown by the refresh has none.
                if (_uniqueId != -1)
                {
                    LeanTween.cancel(_uniqueId);
                    _uniqueId = -1;
                }
                if (_seconds <= 0)
                {
                    EffectsManager.GetInstance().PlayShowGrass((pos));
                }
                else
                {
                    EffectsManager.GetInstance().PlayHideGrass(pos);
                    // setRepeat(-1) repeats the one-second call until it is cancelled. With
                    // left_time 3 the ticks come at 1, 2 and 3 seconds, and the third reaches
                    // zero.
                    _uniqueId = LeanTween.delayedCall(1, Countdown).setRepeat(-1).uniqueId;
                }
            }
        }

        /// <summary>
        /// Cancels any timer and clears the busy flag. _seconds is kept until the next Refresh
        /// replaces it.
        /// </summary>
        public void Reset()
        {
            if (_uniqueId != -1)
            {
                LeanTween.cancel(_uniqueId);
            }

            _animPlaying = false;
            _uniqueId = -1;
        }

        private void Countdown()
        {
            _seconds--;
            if (_seconds <= 0)
            {
                // The timer is cancelled before the effect starts, so Countdown is not called
                // again while the grass grows.
                LeanTween.cancel(_uniqueId);
                _animPlaying = true;
                _uniqueId = -1;
                EffectsManager.GetInstance().PlayShowGrassEffect(_pos,()=> {
                    _animPlaying = false;
                });
            }
        }
    }

    /// <summary>
    /// Entries are added and never removed, so a position missing from a later list keeps its timer
    /// running.
    /// </summary>
    private readonly Dictionary<string, Grass> _map = new Dictionary<string, Grass>();

    public void Refresh(List<GameData.GrassesItem> grasses) {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver)
        {
            foreach (var item in grasses)
            {
                EffectsManager.GetInstance().PlayHideGrass(item.pos);
            }
            return;
        }
        foreach (var item in grasses)
        {
            if (!_map.ContainsKey(item.pos))
            {
                _map.Add(item.pos, new Grass());
            }
            _map[item.pos].Refresh(item.pos, item.left_time);
        }
    }

    void OnDisable()
    {
        foreach (var k in _map.Keys)
        {
            _map[k].Reset();
        }
    }
}
