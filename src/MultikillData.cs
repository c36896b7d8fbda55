/*
 * Counts kills per weapon signature and raises the static Multikill event once a signature reaches
 * two kills. It passes itself to listeners so they can read the position of the latest kill.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void MultikillEvent(MultikillData data);

[System.Serializable]
public class MultikillData
{
    Dictionary<int, int> data;
    Vector3 _Position;
    int lastRewardIndex;
    public MultikillData()
    {
        this.data = new Dictionary<int, int>();
        this.lastRewardIndex = 0;

    }
    public static event MultikillEvent Multikill;
    public void Add(Weapon weapon, Vector3 Position)
    {
        if (!this.data.ContainsKey(weapon.signature))
        {
            this.data.Add(weapon.signature, 1);
        }
        else
        {
            int currentCount = this.data[weapon.signature];
            this.data[weapon.signature] = currentCount + 1;
        }

        this._Position = Position;
        bool isMultikill = false;
        foreach (KeyValuePair<int, int> item in this.data)
        {
            // The signature rewarded last is skipped, so the same weapon cannot fire the event
            // twice in a row. With no listener attached, nothing fires and the counts keep
            // growing.
            if (item.Value >= 2 && item.Key != lastRewardIndex && Multikill != null)
            {
                Multikill.Invoke(this);
                isMultikill = true;
                this.lastRewardIndex = item.Key;
                break;
            }
        }

        if (isMultikill)
        {
            // Counts restart after a reward, while lastRewardIndex survives the reset.
            this.data = new Dictionary<int, int>();
        }
    }
    public Vector3 Position
    {
        get { return _Position; }
    }
}
