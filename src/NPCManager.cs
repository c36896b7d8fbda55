using System;
using System.Collections.Generic;
using BitStrap;

public class NPCManager : Singleton<NPCManager>
{
	public bool Available { get { throw new NotImplementedException (); } }
	public List<string> UnlockedNpcList { get { throw new NotImplementedException (); } }
	public void ParseData (int level) { throw new NotImplementedException (); }
	public NPCCharacter GetNpcCharacterByName (string npcName) { throw new NotImplementedException (); }
	public bool isUnlocked (string npcName) { throw new NotImplementedException (); }
	public void UnlockNPC (string npcName, bool purchased = false) { throw new NotImplementedException (); }
	public void Generate (string npcName) { throw new NotImplementedException (); }
	public void RemoveAllNPC () { throw new NotImplementedException (); }
}
