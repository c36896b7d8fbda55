/*
 * Drives a five-step in-game tutorial whose steps and completion flags live in the Tutorial table.
 * Tutorial is an immutable record of one row. TutorialHandler is a scene-persistent singleton:
 * Initialize loads the rows, DisplayUI shows the hint object for a step, and Complete marks a step
 * done by updating the database and replacing its record. Step 2 raises START, runs a timed
 * demonstration coroutine and completes itself. Replay or a return to the main menu from PauseUI
 * cancels that coroutine and raises END.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.Analytics;
using DragonBones;
using DG.Tweening;

public delegate void TutorialEvent(bool tutorialStart);

/// <summary>
/// Complete replaces a finished step with a new instance, because Finished cannot change after
/// construction.
/// </summary>
public class Tutorial{
	public int Id { get; private set;}
	public string Description { get; private set;}
	public bool Finished { get; private set;}

	public Tutorial (int id, string description, bool finished)
	{
		this.Id = id;
		this.Description = description;
		this.Finished = finished;
	}

	public override string ToString ()
	{
		return string.Format ("[Tutorial: Id={0}, Description={1}, Finished={2}]", Id, Description, Finished);
	}
}

public class TutorialHandler : MonoBehaviour {
	private static TutorialHandler _instance;
	SqliteDatabase database;

	/// <summary>
	/// Hint objects are indexed by step minus one, so step 1 uses element 0. DisplayUI expects each
	/// one to carry a UnityArmatureComponent.
	/// </summary>
	[SerializeField]
	private List<Transform> uiObjecs;

	public List<Tutorial> Tutorials { get; private set;}

	public static TutorialHandler Instance
	{
		get { return _instance; }
	}

	void Awake() {
		if(_instance != null && _instance != this) { 
			Destroy (this.gameObject); 
		} 
		else { 
			_instance = this; 
			// Only the surviving instance attaches these handlers, and OnDestroy detaches them.
			PauseUI.REPLAY += OnGameReplayHandler;
			PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
			DontDestroyOnLoad(this);
		}
	}

	public void Initialize () {
		// All hints start hidden, and DisplayUI shows them one at a time.
		foreach (Transform t in uiObjecs) {
			t.gameObject.SetActive (false);
		}
		if(database == null){
			database = new SqliteDatabase(GameData.DATABASE_NAME);
		}
		// An existing list is kept, and each call appends every row again.
		if (Tutorials == null) {
			Tutorials = new List<Tutorial>();
		}

		string tableName = "Tutorial";
		string sql = "select * from " + tableName;

		DataTable table = database.ExecuteQuery(sql);

		List<DataRow> rows = table.Rows;
		foreach (DataRow row in rows)
		{
			int step = int.Parse(row["step"].ToString());
			string description = row["description"].ToString();
			bool completed = Convert.ToBoolean(row["completed"].ToString());
			Tutorial tutorial = new Tutorial (step, description,completed);
			Tutorials.Add (tutorial);
		}

	}

	/// <summary>
	/// True when every step is finished, and also when the list is null or empty, as before
	/// Initialize.
	/// </summary>
	public bool isCompleted{
		get{
			bool completed = true;
			if (Tutorials != null && Tutorials.Count>0) {
				foreach (Tutorial t in Tutorials) {
					if (!t.Finished) {
						return false;
					}
				}
			}
			return completed;
		}
	}

	/// <summary>
	/// Returns the tutorial step by id if it's not completed, else returns null
	/// </summary>
	/// <returns>The unfinished tutorial by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public Tutorial GetUnfinishedTutorialById(int id){

		if (isCompleted) {
			return null;
		}
		foreach (Tutorial t in Tutorials) {
			if (t.Id.Equals (id) && !t.Finished) {
				return t;
			}
		}
		return null;
	}
	/// <summary>
	/// Stops ShowTutorialStepTwo so that it cannot show or complete hints after the player leaves
	/// the run, and raises END in its place.
	/// </summary>
	private void OnShowMainMenuHandler(){
		StopAllCoroutines ();
		StopEvent ();
		foreach (Transform t in uiObjecs) {
			t.gameObject.SetActive (false);
		}
	}

	private void OnGameReplayHandler(){
		StopAllCoroutines ();
		StopEvent ();
		foreach (Transform t in uiObjecs) {
			t.gameObject.SetActive (false);
		}

	}


	public void DisplayUI(int step, Vector3 position, Transform displayObject = null){
		// step must be 1 or more. This check covers only the upper end, e.g. step 3 needs at least
		// three hint objects.
		if (uiObjecs.Count >= step) {
			uiObjecs [step - 1].gameObject.SetActive (true);
			uiObjecs [step - 1].position = position;
			string animationName = string.Empty;
			UnityArmatureComponent armature;
			DragonBones.Animation animations;
			TextMesh mesh = uiObjecs [step - 1].GetComponentInChildren<TextMesh>();

			switch (step) {
			case 1:
				animationName = "Taptoshoot";
				armature = uiObjecs [step - 1].GetComponent<UnityArmatureComponent> ();
				animations = armature.armature.animation;
				animations.Play (animationName);
				if (mesh != null) {
					MeshRenderer mr = mesh.GetComponent<MeshRenderer> ();
					mr.sortingLayerName = armature.sortingLayerName;
					mr.sortingOrder = armature.sortingOrder;
					// GetUnfinishedTutorialById returns null once the step is finished. When the
					// hint has a TextMesh, DisplayUI must therefore be called only for an
					// unfinished step.
					mesh.text = GetUnfinishedTutorialById(step).Description;

					// Each shown hint sends a tutorialStart analytics event with the hint text,
					// the selected level and the current coin count.
					string analyticsName = "tutorialStart";
					Dictionary<string,object> param = new Dictionary<string,object> ();
					param.Add ("step", mesh.text);
					param.Add ("level", RootUI.selectedLevel);
					param.Add ("coins", GameData.Instance.Coins);

					Analytics.CustomEvent (analyticsName, param);
				}
				break;
			case 2:
				animationName = "Tap";
				// Step 2 raises START(true). END(false) follows from StopEvent when
				// ShowTutorialStepTwo ends.
				if (START != null) {
					START (true);
				}
				armature = uiObjecs [step - 1].GetComponent<UnityArmatureComponent> ();
				animations = armature.armature.animation;
				// The count 1 plays Tap once; steps 1, 4 and 5 call Play without a count.
				animations.Play (animationName, 1);
				if (mesh != null) {
					MeshRenderer mr = mesh.GetComponent<MeshRenderer> ();
					mr.sortingLayerName = armature.sortingLayerName;
					mr.sortingOrder = armature.sortingOrder;
					mesh.text = GetUnfinishedTutorialById(step).Description;
					// Step 2 hands off to ShowTutorialStepTwo, which hides this hint, shows it
					// again and completes step 2 itself.
					StartCoroutine (ShowTutorialStepTwo (uiObjecs [step - 1], animations, displayObject));

					string analyticsName = "tutorialStart";
					Dictionary<string,object> param = new Dictionary<string,object> ();
					param.Add ("step", mesh.text);
					param.Add ("level", RootUI.selectedLevel);
					param.Add ("coins", GameData.Instance.Coins);

					Analytics.CustomEvent (analyticsName, param);

				}
				break;
			case 3:
				animationName = "Tap";
				armature = uiObjecs [step - 1].GetComponent<UnityArmatureComponent> ();
				animations = armature.armature.animation;
				animations.Play (animationName, 1);
				if (mesh != null) {
					MeshRenderer mr = mesh.GetComponent<MeshRenderer> ();
					mr.sortingLayerName = armature.sortingLayerName;
					mr.sortingOrder = armature.sortingOrder;
					mesh.text = GetUnfinishedTutorialById(step).Description;

					string analyticsName = "tutorialStart";
					Dictionary<string,object> param = new Dictionary<string,object> ();
					param.Add ("step", mesh.text);
					param.Add ("level", RootUI.selectedLevel);
					param.Add ("coins", GameData.Instance.Coins);

					Analytics.CustomEvent (analyticsName, param);
				}
				break;
			case 4:
				animationName = "Tap";
				armature = uiObjecs [step - 1].GetComponent<UnityArmatureComponent> ();
				animations = armature.armature.animation;
				animations.Play (animationName);
				if (mesh != null) {
					MeshRenderer mr = mesh.GetComponent<MeshRenderer> ();
					mr.sortingLayerName = armature.sortingLayerName;
					mr.sortingOrder = armature.sortingOrder;
					mesh.text = GetUnfinishedTutorialById(step).Description;

					string analyticsName = "tutorialStart";
					Dictionary<string,object> param = new Dictionary<string,object> ();
					param.Add ("step", mesh.text);
					param.Add ("level", RootUI.selectedLevel);
					param.Add ("coins", GameData.Instance.Coins);

					Analytics.CustomEvent (analyticsName, param);
				}
				break;
			case 5:
				animationName = "Taptoshoot";
				armature = uiObjecs [step - 1].GetComponent<UnityArmatureComponent> ();
				animations = armature.armature.animation;
				animations.Play (animationName);
				if (mesh != null) {
					MeshRenderer mr = mesh.GetComponent<MeshRenderer> ();
					mr.sortingLayerName = armature.sortingLayerName;
					mr.sortingOrder = armature.sortingOrder;
					mesh.text = GetUnfinishedTutorialById(step).Description;

					string analyticsName = "tutorialStart";
					Dictionary<string,object> param = new Dictionary<string,object> ();
					param.Add ("step", mesh.text);
					param.Add ("level", RootUI.selectedLevel);
					param.Add ("coins", GameData.Instance.Coins);

					Analytics.CustomEvent (analyticsName, param);
				}
				break;
			default:
				break;
			}
		} else {
			ConsoleApp.LogWarning ("no ui found for step " + step);
		}
	}

	/// <summary>
	/// END(false) goes out at the end of step 2 and on replay or main menu, so listeners can
	/// receive END with no START before it.
	/// </summary>
	public void StopEvent(){
		if (END != null) {
			END (false);
		}
	}
	public static event TutorialEvent START;
	public static event TutorialEvent END;

	/// <summary>
	/// Timeline after DisplayUI(2): the hint is hidden for 2.5 s. It then reappears with any
	/// display object attached and moves 3 units down over 1 s while Tap plays. After 1.5 s it
	/// snaps back and repeats the move. After another 1.5 s the object is destroyed, the hint
	/// hidden, END raised and step 2 completed. WaitForSeconds uses scaled time.
	/// </summary>
	IEnumerator ShowTutorialStepTwo(Transform t, DragonBones.Animation animator, Transform displayObject =null){
		t.gameObject.SetActive (false);
		yield return new WaitForSeconds (2.5f);
		t.gameObject.SetActive (true);
		Vector3 origPos = new Vector3 (t.position.x, t.position.y, t.position.z);
		if (displayObject != null) {
			// With worldPositionStays false, the local position and scale set next place the
			// object at a fixed offset and size inside the hint.
			displayObject.SetParent (t, false);
			displayObject.GetComponent<SpriteRenderer> ().enabled = true;

			displayObject.localPosition = new Vector3 (-0.86f, 1.67f, 0f);
			displayObject.localScale = new Vector3 (1.587f, 1.587f, 1.587f);

			t.DOMoveY (origPos.y - 3f, 1f);
		}
		animator.Play ("Tap", 1);
		yield return new WaitForSeconds(1.5f);

		if(displayObject != null){
			t.DOMoveY(origPos.y,0f);
			// One frame passes between the snap back to origPos.y and the next downward move.
			yield return new WaitForEndOfFrame();
			t.DOMoveY (origPos.y-3f, 1f);
		}
		animator.Play ("Tap", 1);

		yield return new WaitForSeconds (1.5f);
		if (displayObject != null) {
			Destroy (displayObject.gameObject);
		}
		t.gameObject.SetActive (false);

		StopEvent ();
		// Complete runs only while step 2 is still unfinished, so this path writes to the database
		// at most once.
		Tutorial tut = Instance.GetUnfinishedTutorialById (2);
		if (tut != null) {
			Instance.Complete (2);
		}

	}



	/// <summary>
	/// Without an open database, set by Initialize, the call does nothing, not even hiding the
	/// hint. An unknown step skips the UPDATE but still hides its hint if one exists.
	/// </summary>
	public void Complete(int step){
		if (database != null) {
			Tutorial tutorial = null;
			int index = 0;
			for (int i = 0; i < Tutorials.Count; i++) {
				if (Tutorials [i].Id == step) {
					tutorial = Tutorials[i];
					index = i;
					break;
				}
			}
			if (tutorial != null) {

				// step is an int, so the query holds only a number. completed is stored as the
				// text 'true', which Convert.ToBoolean reads back.
				string query = "UPDATE Tutorial SET completed = 'true' where step = " + step;
				ConsoleApp.Log ("completed - " + query);
				database.ExecuteNonQuery (query);

				tutorial = new Tutorial (tutorial.Id, tutorial.Description, true);
				Tutorials [index] = tutorial;
			}

			if (uiObjecs.Count >= step) {
				uiObjecs [step - 1].gameObject.SetActive (false);
			}
		}
	}


	void OnDestroy(){
		PauseUI.REPLAY -= OnGameReplayHandler;
		PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
	}
}
