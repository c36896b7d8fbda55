/*
 * An enemy that behaves like its base class, except that any non-empty version string shrinks it
 * to 0.8 scale after the base Create runs.
 */
using UnityEngine;
using DragonBones;
using UnityEngine.UI;
using BitStrap;

public class MinionCharacter : EnemyCharacter {
    public override void Create(int giveAwayId = 0, int giveAwayCount = 0, float moreHealth=0f,string version="", bool positionOverride=false)
    {
        base.Create(giveAwayId, giveAwayCount, moreHealth,version, positionOverride);
        if(version!=string.Empty)
        {
            transform.localScale=new Vector3(0.8f, 0.8f, 0.8f);
        }
    }
}
