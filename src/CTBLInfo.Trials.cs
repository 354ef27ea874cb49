/*
 * Loads trial-tower floors keyed by floor number. The first row for a floor wins, and later rows
 * for it are ignored without a log. GetTrials returns null for a floor that has no row.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class Trials
    {
        public int Floor;
        public int Type;
        public int Icon;
        public int Soul;
        public int Modulus;
    }

    private Dictionary<int, Trials> mapTrials = new Dictionary<int, Trials>();

    private void LoadTrialsByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        int nFloor;
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            loader.GetIntByName("Floor", out nFloor);
            // Repeated floors are skipped here instead of reaching Add, which would throw.
            if (!mapTrials.ContainsKey(nFloor))
            {
                Trials trials = new Trials();
                trials.Floor = nFloor;
                loader.GetIntByName("Type", out trials.Type);
                loader.GetIntByName("Icon", out trials.Icon);
                // The Reward column fills the Soul field.
                loader.GetIntByName("Reward", out trials.Soul);
                loader.GetIntByName("Modulus", out trials.Modulus);
                mapTrials.Add(nFloor, trials);
            }
        }
    }

    public Trials GetTrials(int floor)
    {
        Trials trials = null;
        mapTrials.TryGetValue(floor, out trials);
        return trials;
    }
}
