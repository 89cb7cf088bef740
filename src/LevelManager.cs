using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelManager : MonoBehaviour
{
    [Serializable]
    public class Level
    {
        public int id;

        public float indice_dif;
        public Enums.eGoal goal;
        public int amount;
        public int amount2;
        public List<Enums.eAvailableMalus> malus;

        public Level(int _id, Enums.eGoal _g, int qt, List<Enums.eAvailableMalus> _m, float d)
        {
            id = _id;
            goal = _g;
            amount = qt;
            // The list is copied, so many levels can be built from one list without sharing it.
            malus = new List<Enums.eAvailableMalus>(_m);
            indice_dif = d;
        }

        public Level(int _id, Enums.eGoal _g, int qt, int qt2, List<Enums.eAvailableMalus> _m, float d)
        {
            id = _id;
            goal = _g;
            amount = qt;
            amount2 = qt2;
            malus = new List<Enums.eAvailableMalus>(_m);
            indice_dif = d;
        }

        /// <summary>
        /// Renders one tab-separated row. It holds the difficulty formatted to three digits, then
        /// the goal name, where any goal other than Combo or ChainReaction prints as Trophy. Both
        /// amounts follow, with a dash in place of Combo's second one, then an x column per malus
        /// in a fixed order.
        /// </summary>
        public override string ToString()
        {
            string r = string.Empty;
            r += indice_dif.ToString("000") + "\t";
            r += (goal == Enums.eGoal.Combo ? "Combo" : (goal == Enums.eGoal.ChainReaction ? "Chain" : "Trophy")) + "\t";
            r += amount.ToString("00") + "\t";
            r += (goal == Enums.eGoal.Combo ? "-" : amount2.ToString("00")) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Exploding) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Square) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Inflating) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.ColorBomb) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Intermediate) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Ice) ? "x" : string.Empty) + "\t";
            r += (malus.Contains(Enums.eAvailableMalus.Speakers) ? "x" : string.Empty) + "\t";

            r += "\n";
            return r;
        }
    }

    static LevelManager _i;

    public static LevelManager I
    {
        get
        {
            if (_i == null)
                _i = GameObject.FindObjectOfType<LevelManager>();
            return _i;
        }
    }

    public int pack_count;
    public int level_count;

    public List<int> line_y;
    List<Level> Levels;

    /// <summary>
    /// Indices 0-9 are the fixed levels, and each pack of 20 follows, so level l of pack p sits at
    /// p * 20 + l.
    /// </summary>
    public Level this[int i]
    {
        get
        {
            return Levels[i];
        }
    }

    List<Level> ComboByDif;
    List<Level> ChainByDif;
    List<Level> TrophyByDif;
    List<Level> AlreadyChecked;

    void Start()
    {
        CreateFirst();

        CreateLevelDif();

        ComboByDif.Sort(delegate (Level a, Level b) { return a.indice_dif.CompareTo(b.indice_dif); });
        ChainByDif.Sort(delegate (Level a, Level b) { return a.indice_dif.CompareTo(b.indice_dif); });
        TrophyByDif.Sort(delegate (Level a, Level b) { return a.indice_dif.CompareTo(b.indice_dif); });
        SetLevelList();
    }

    void CreateFirst()
    {
        Levels = new List<Level>();

        Levels.Add(new Level(0, Enums.eGoal.Combo, 10, new List<Enums.eAvailableMalus>(), 0));

        // Levels 1 to 7 are 20-combo levels, each introducing one malus alone, in the order of the
        // switch below.
        for (int a = 1; a < 8; a++)
        {
            List<Enums.eAvailableMalus> Malus = new List<Enums.eAvailableMalus>();
            switch (a - 1)
            {
                case 0:
                    Malus.Add(Enums.eAvailableMalus.Exploding);
                    break;
                case 1:
                    Malus.Add(Enums.eAvailableMalus.Intermediate);
                    break;
                case 2:
                    Malus.Add(Enums.eAvailableMalus.Square);
                    break;
                case 3:
                    Malus.Add(Enums.eAvailableMalus.Inflating);
                    break;
                case 4:
                    Malus.Add(Enums.eAvailableMalus.Speakers);
                    break;
                case 5:
                    Malus.Add(Enums.eAvailableMalus.ColorBomb);
                    break;
                case 6:
                    Malus.Add(Enums.eAvailableMalus.Ice);
                    break;
            }
            Levels.Add(new Level(a, Enums.eGoal.Combo, 20, Malus, 0));
        }

        Levels.Add(new Level(8, Enums.eGoal.ChainReaction, 4, 10, new List<Enums.eAvailableMalus>(), 0));
        // line_y must hold at least one entry, as this trophy level uses its first value.
        Levels.Add(new Level(9, Enums.eGoal.Trophy, 4, line_y[0], new List<Enums.eAvailableMalus>(), 0));

    }

    void CreateLevelDif()
    {
        ComboByDif = new List<Level>();
        ChainByDif = new List<Level>();
        TrophyByDif = new List<Level>();

        Enums.eAvailableMalus[] Malus = new Enums.eAvailableMalus[7]
        {
            Enums.eAvailableMalus.Exploding,
            Enums.eAvailableMalus.Square,
            Enums.eAvailableMalus.Inflating,
            Enums.eAvailableMalus.Intermediate,
            Enums.eAvailableMalus.ColorBomb,
            Enums.eAvailableMalus.Speakers,
            Enums.eAvailableMalus.Ice
        };

        int ID = 10;

        // Each a from 0 to 127 is one subset of the seven maluses, its bits picking which are
        // active. For example, a = 5 (binary 101) gives malus values 0 and 2 with a base
        // difficulty of 0.6 + 0.8 = 1.4.
        for (int a = 0; a < 128; a++)
        {
            List<Enums.eAvailableMalus> MalusLevel = new List<Enums.eAvailableMalus>();
            bool[] b = Binary(a);
            for (int i = 0; i < 7; i++)
            {
                if (b[i])
                    MalusLevel.Add((Enums.eAvailableMalus)i);
            }

            float d = 0;
            if (b[0])
                d += 0.6f;
            if (b[1])
                d += 0.7f;
            if (b[2])
                d += 0.8f;
            if (b[3])
                d += 1.0f;
            if (b[4])
                d += 1.1f;
            if (b[5])
                d += 1.3f;
            if (b[6])
                d += 1.4f;

            // Nine combo variants per subset, with targets from 20 to 100 in steps of 10. The
            // added difficulty grows from DifCombo(0) = 0 to DifCombo(8) = 14.
            for (int c = 0; c < 9; c++)
            {
                ComboByDif.Add(new Level(ID, Enums.eGoal.Combo, 20 + 10 * c, MalusLevel, d + DifCombo(c)));
                ID++;
            }

            // Nine chain variants: amounts 4, 5 and 6 crossed with second amounts 10, 20 and 30.
            // i2 runs from 1 to 9, so the bonus starts at DifChain(1) = 3.
            int i2 = 1;
            for (int b2 = 1; b2 < 4; b2++)
            {
                for (int c = 0; c < 3; c++)
                {
                    ChainByDif.Add(new Level(ID, Enums.eGoal.ChainReaction, 4 + c, 10 * b2, MalusLevel, d + DifChain(i2)));
                    ID++;
                    i2++;
                }

            }

            // One trophy variant per line_y entry, all with amount 4, and the bonus starts at
            // DifTrophy(1) = 5. Each subset therefore advances ID by 18 plus line_y.Count.
            i2 = 1;
            for (int b2 = 4; b2 < 5; b2++)
            {
                for (int c = 0; c < line_y.Count; c++)
                {
                    TrophyByDif.Add(new Level(ID, Enums.eGoal.Trophy, b2, line_y[c], MalusLevel, d + DifTrophy(i2)));
                    ID++;
                    i2++;
                }

            }

        }

    }

    /// <summary>
    /// Splits i into its seven low bits, b[k] being bit k. Each pass tests whether i still holds
    /// 2^a, then keeps only the remainder below 2^a. For i = 6, only b[1] and b[2] are true.
    /// </summary>
    bool[] Binary(int i)
    {
        bool[] b = new bool[7];
        for (int a = 0; a < 7; a++)
        {
            b[a] = false;
        }

        for (int a = 6; a >= 0; a--)
        {
            if (i / Mathf.Pow(2, a) >= 1)
            {
                b[a] = true;
            }

            if (i != 0 && a != 0)
            {
                i %= (int)Mathf.Pow(2, a);
            }

        }

        return b;
    }

    /// <summary>
    /// Each Dif curve is 1 - e^(-i/k), scaled and then floored or rounded, so it rises quickly and
    /// then flattens. The result is the extra difficulty a variant adds over its malus subset's
    /// base score.
    /// </summary>
    int DifCombo(int i)
    {
        return Mathf.FloorToInt((1 - Mathf.Exp(-i / 50f)) * 100);
    }

    int DifTrophy(int i)
    {
        return Mathf.FloorToInt((1 - Mathf.Exp(-i / 39f)) * 58) + 4;
    }

    int DifChain(int i)
    {
        return Mathf.RoundToInt((1 - Mathf.Exp(-i / 40f)) * 85) + 1;
    }

    void SetLevelList()
    {

        // Seed 1 makes the goal draws, and thus the whole list, repeat identically on each run.
        System.Random rand = new System.Random(1);

        int ID = 10;

        // The pools are sorted, so their first and last entries bound the difficulty range.
        // Targets spread over the lower half of that range, since Diff is halved.
        float DifMin = Mathf.Min(ComboByDif[0].indice_dif, Mathf.Min(TrophyByDif[0].indice_dif, ChainByDif[0].indice_dif));
        float DifMax = Mathf.Max(ComboByDif[ComboByDif.Count - 1].indice_dif, Mathf.Max(TrophyByDif[TrophyByDif.Count - 1].indice_dif, ChainByDif[ChainByDif.Count - 1].indice_dif));

        float Diff = DifMax - DifMin;
        Diff /= 2;


        // The bag of 4 combo, 3 chain and 3 trophy entries is drawn without replacement over
        // exactly ten levels. The first pack's second half therefore always has that mix, in a
        // random order.
        List<Enums.eGoal> ListAvailable = getListAvailable(4, 3, 3);
        for (int i = 10; i < 20; i++)
        {
            // The target percent is 95(1 - e^(-i/75)) plus i mod 5, which the fractional term
            // yields. For i = 10 that is about 11.9 + 0, so the target is DifMin plus 11.9% of
            // Diff, floored before it is passed to Pick.
            float goal = (1 - Mathf.Exp(-i / 75f)) * 95f + (((i / 5f) - Mathf.Floor(i / 5f)) * 5f);
            goal = DifMin + (Diff * goal / 100);

            int cand = rand.Next(0, ListAvailable.Count);

            Level ChosenOne;

            switch (ListAvailable[cand])
            {
                case Enums.eGoal.Combo:
                    ChosenOne = Pick(ComboByDif, Mathf.FloorToInt(goal), 0, ComboByDif.Count - 1);

                    break;
                case Enums.eGoal.ChainReaction:
                    ChosenOne = Pick(ChainByDif, Mathf.FloorToInt(goal), 0, ChainByDif.Count - 1);

                    break;
                default:
                    ChosenOne = Pick(TrophyByDif, Mathf.FloorToInt(goal), 0, TrophyByDif.Count - 1);

                    break;
            }

            ListAvailable.RemoveAt(cand);

            Levels.Add(ChosenOne);

        }

        // Each further pack adds 20 levels from a bag of 10 combo, 5 chain and 5 trophy, so Levels
        // ends with 20 * pack_count entries.
        for (int p = 1; p < pack_count; p++)
        {
            ListAvailable = getListAvailable(10, 5, 5);
            for (int i = 0 + p * 20; i < 20 + p * 20; i++)
            {
                float goal = (1 - Mathf.Exp(-i / 75f)) * 95f + (((i / 5f) - Mathf.Floor(i / 5f)) * 5f);
                goal = DifMin + (Diff * goal / 100);

                int cand = rand.Next(0, ListAvailable.Count);

                Level ChosenOne;

                switch (ListAvailable[cand])
                {
                    case Enums.eGoal.Combo:
                        ChosenOne = Pick(ComboByDif, Mathf.FloorToInt(goal), 0, ComboByDif.Count - 1);

                        break;
                    case Enums.eGoal.ChainReaction:
                        ChosenOne = Pick(ChainByDif, Mathf.FloorToInt(goal), 0, ChainByDif.Count - 1);

                        break;
                    default:
                        ChosenOne = Pick(TrophyByDif, Mathf.FloorToInt(goal), 0, TrophyByDif.Count - 1);

                        break;
                }

                ListAvailable.RemoveAt(cand);

                Levels.Add(ChosenOne);
            }

        }
    }

    List<Enums.eGoal> getListAvailable(int combo, int chain, int trophy)
    {
        List<Enums.eGoal> ListAvailable = new List<Enums.eGoal>();
        for (int i = 0; i < combo; i++)
        {
            ListAvailable.Add(Enums.eGoal.Combo);
        }

        for (int i = 0; i < chain; i++)
        {
            ListAvailable.Add(Enums.eGoal.ChainReaction);
        }

        for (int i = 0; i < trophy; i++)
        {
            ListAvailable.Add(Enums.eGoal.Trophy);
        }

        return ListAvailable;
    }


    /// <summary>
    /// Binary search on a pool sorted ascending. Near the target it walks up from idB, then down
    /// from idA, skipping any instance already in Levels so no level repeats until the pool is
    /// used up; then the level at idB repeats.
    /// </summary>
    Level Pick(List<Level> levels, int diff, int idA, int idB)
    {
        if (idA >= idB - 1)
        {
            Level nearest = levels[idB];
            // Levels.Contains compares Level instances by reference, since Level keeps the default
            // equality.
            while (idB != levels.Count && Levels.Contains(levels[idB]))
                idB++;
            if (idB != levels.Count)
                return levels[idB];

            while (idA >= 0 && Levels.Contains(levels[idA]))
                idA--;
            if (idA >= 0)
                return levels[idA];
            return nearest;
        }

        int mid = (idA + idB) / 2;
        float indice = levels[mid].indice_dif;
        // An entry below the target raises the low bound to mid; otherwise mid becomes the high
        // bound. The range halves on each call until idA and idB are adjacent.
        if (indice < diff)
            return Pick(levels, diff, mid, idB);

        return Pick(levels, diff, idA, mid);


    }

}
