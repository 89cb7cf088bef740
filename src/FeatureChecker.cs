/*
 * Holds the game's feature switches on one scene instance. The static On methods read them, UI
 * Toggle callbacks copy each Toggle's isOn into one, and DesactivateAll, Activate and
 * ActivateArcade set them in groups. Only Pachinko and SeveralSize carry SerializeField. Unity
 * does not save the other private flags, so they start false until code or a toggle sets them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Deal with all custom feature.
/// </summary>
public class FeatureChecker : MonoBehaviour
{
    private static FeatureChecker _i;

    [SerializeField]
    [Tooltip("When game over is reach: Bottom opens and turns into pachinko")]
    bool Pachinko;

    [Tooltip("English name for the child game\"1 2 3 Soleil\"\n don't touch bubble while the bonus blink")]
    bool Speakers;

    [Tooltip("Arcade only. Bubble inflate, pushing other to the top")]
    bool InflatingSize;

    [Tooltip("Change color if not in combo. After x second, she explose and freeze bubble blast all around")]
    bool ColorBomb;

    [Tooltip("Square blocs stay static and disappear after a while, blocking combo")]
    bool SquareBloc;

    [Tooltip("Big bubble explode in several small. Bubbles can only interact by size")]
    bool ExplodingBubble;

    [Tooltip("Collect item when falling")]
    bool TrophyPachinko;

    [Tooltip("need two tap to be exploded")]
    bool IntermediateState;

    [Tooltip("bubble with same color (so can interact) but different skin, like glasses or hat")]
    bool SkinnedBubble;

    [Tooltip("Weed")]
    bool Ice;

    [Tooltip("Several Size")]
    [SerializeField]
    bool SeveralSize;

    /// <summary>
    /// Found lazily. With no FeatureChecker in the scene it stays null, and every static accessor
    /// throws NullReferenceException.
    /// </summary>
    static FeatureChecker I
    {
        get
        {
            if (_i == null)
            {
                _i = FindObjectOfType<FeatureChecker>();
            }

            return _i;
        }
    }

    public static bool PachinkoOn()
    {
        return I.Pachinko;
    }

    public static bool SpeakersOn()
    {
        return I.Speakers;
    }

    public static bool InflatingSizeOn()
    {
        return I.InflatingSize;
    }

    public static bool ColorBombOn()
    {
        return I.ColorBomb;
    }

    public static bool SquareBlocOn()
    {
        return I.SquareBloc;
    }

    public static bool ExplodingBubbleOn()
    {
        return I.ExplodingBubble;
    }

    public static bool TrophyPachinkoOn()
    {
        return I.TrophyPachinko;
    }

    public static bool IntermediateStateOn()
    {
        return I.IntermediateState;
    }

    public static bool SkinnedBubbleOn()
    {
        return I.SkinnedBubble;
    }

    public static bool IceOn()
    {
        return I.Ice;
    }

    public static bool SeveralSizeOn()
    {
        return I.SeveralSize;
    }

    public Toggle pachinko_t;
    public Toggle speakers_t;
    public Toggle inflating_t;
    public Toggle colorbomb_t;
    public Toggle squarebloc_t;
    public Toggle exploging_t;
    public Toggle trophypachinko_t;
    public Toggle intermediate_t;
    public Toggle skinnedBubble_t;
    public Toggle ice_t;

    /// <summary>
    /// Each callback reads its own Toggle field, which must be assigned.
    /// </summary>
    public void PachinkoToggle()
    {
        Pachinko = pachinko_t.isOn;
    }

    public void SpeakersToogle()
    {
        Speakers = speakers_t.isOn;
    }

    public void InflatingToggle()
    {
        InflatingSize = inflating_t.isOn;
    }

    public void ColorBombToggle()
    {
        ColorBomb = colorbomb_t.isOn;
    }

    public void SquareBlocToggle()
    {
        SquareBloc = squarebloc_t.isOn;
    }

    public void ExplodingToggle()
    {
        ExplodingBubble = exploging_t.isOn;
    }

    public void TrophyPachinkoToggle()
    {
        TrophyPachinko = trophypachinko_t.isOn;
    }

    public void IntermediateStateToggle()
    {
        IntermediateState = intermediate_t.isOn;
    }

    public void SkinnedBubbleToggle()
    {
        SkinnedBubble = skinnedBubble_t.isOn;
    }

    public void IceToggle()
    {
        Ice = ice_t.isOn;
    }

    /// <summary>
    /// Clears seven flags and leaves Pachinko, TrophyPachinko, SkinnedBubble and SeveralSize
    /// unchanged.
    /// </summary>
    public static void DesactivateAll()
    {

        I.Speakers = false;
        I.InflatingSize = false;
        I.ColorBomb = false;
        I.SquareBloc = false;
        I.ExplodingBubble = false;
        I.IntermediateState = false;
        I.Ice = false;
    }

    /// <summary>
    /// Replaces rather than adds: each of the seven malus flags becomes whether the list holds its
    /// value. Example: [Ice] sets Ice on and the other six off.
    /// </summary>
    public static void Activate(List<Enums.eAvailableMalus> _m)
    {
        I.ExplodingBubble = _m.Contains(Enums.eAvailableMalus.Exploding);
        I.InflatingSize = _m.Contains(Enums.eAvailableMalus.Inflating);
        I.SquareBloc = _m.Contains(Enums.eAvailableMalus.Square);
        I.Speakers = _m.Contains(Enums.eAvailableMalus.Speakers);
        I.Ice = _m.Contains(Enums.eAvailableMalus.Ice);
        I.ColorBomb = _m.Contains(Enums.eAvailableMalus.ColorBomb);
        I.IntermediateState = _m.Contains(Enums.eAvailableMalus.Intermediate);
    }

    /// <summary>
    /// Only turns these three on and leaves every other flag as it is.
    /// </summary>
    public static void ActivateArcade()
    {
        I.SeveralSize = true;
        I.InflatingSize = true;
        I.ExplodingBubble = true;

    }
}
