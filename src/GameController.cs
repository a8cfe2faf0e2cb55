/*
 * Runs each room scene and hands the game on to the next room. Awake first adopts the corridor and
 * hero carried over from the previous room, then finds the doors, triggers and exit signs, and
 * creates the HUD only once. The room moves from ROOM_START to ROOM_PLAYING when the hero leaves
 * the play trigger on its far side. It moves to ROOM_FINISHED once no enemy remains and no
 * reconstructor can respawn one. Entering the switch trigger tears down this room and additively
 * loads the next, while dying reloads the current room after a delay. Room index, timer, pause and
 * progress flags live in CrossSceneValues, so they outlast each scene.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key for the best full-run time in seconds, read in Start and in GameWon.
	/// </summary>
	private const string _kPlayerPrefsBestTime = "BestTime";
	private HUDController _hudController;
	private HUDGameOverController _hudGameOverController;
	private HeroController _hero;
	private Door _corridorUpBackDoor;
	private Door _corridorDownFrontDoor;
	private GameObject _exitSignObjOff;
	private GameObject _exitSignObjOn;
	private ColliderTriggerEvents _roomPlayColliderTrigger;
	private ColliderTriggerEvents _roomSwitchColliderTrigger;
	/// <summary>
	/// Update checks for room completion only while this is ROOM_PLAYING.
	/// </summary>
	private eRoomState _roomState;

	protected AudioClip _roomCompleteSFXClip;

	private enum eRoomState
	{
		ROOM_START,
		ROOM_PLAYING,
		ROOM_FINISHED,
	};

	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	void Awake()
	{
		// Must run before the lookups below so that "CorridorUp" resolves to the corridor kept
		// from the previous room, not the scene's own.
		PostLoadSetup();

		// Zero means no room index was carried in, so it is parsed from the scene name after its
		// first five characters: "Room_3" gives "3", which gives 3. If parsing fails, the value
		// stays 0.
		if( CrossSceneValues.roomLoaded == 0  )
		{
			int.TryParse( Application.loadedLevelName.Remove( 0, 5 ), out CrossSceneValues.roomLoaded );
		}

		// Entering the first room clears gameStarted, so the timer waits until the hero walks into
		// the play area.
		if( CrossSceneValues.roomLoaded == 1 )
		{
			CrossSceneValues.gameStarted = false;
		}

		// Once the last room is loaded, Update stops adding to the game timer.
		if ( CrossSceneValues.roomLoaded == CrossSceneValues.roomCount ) 
		{
			CrossSceneValues.gameComplete = true;
		}
		// The HUD is made once and kept across loads with DontDestroyOnLoad, so later rooms find
		// the existing one by name.
		GameObject hud = GameObject.Find( "HUD" );
		if( hud == null )
		{
			hud = Instantiate( Resources.Load( "HUD" ) ) as GameObject;
			hud.name = "HUD";
			DontDestroyOnLoad( hud );
		}
		_hudController = hud.GetComponent<HUDController>();

		CreateHero();

		GameObject corridorUpObj = GameObject.Find( "CorridorUp" );
		GameObject corridorDownObj = GameObject.Find( "CorridorDown" );

		if( corridorUpObj != null )
		{
			_corridorUpBackDoor = corridorUpObj.transform.FindChild( "BackDoor" ).GetComponent<Door>();
		}
		if( corridorDownObj != null )
		{
			_corridorDownFrontDoor = corridorDownObj.transform.FindChild( "FrontDoor" ).GetComponent<Door>();
		}

		GameObject roomPlayCollider = GameObject.Find( "RoomPlayCollider" );
		GameObject roomSwitchCollider = GameObject.Find( "RoomSwitchCollider" );
		
		if( roomPlayCollider != null )
		{
			_roomPlayColliderTrigger = roomPlayCollider.GetComponent<ColliderTriggerEvents>();
			// Each trigger handler unsubscribes itself, so each room transition fires at most
			// once.
			_roomPlayColliderTrigger.TriggerExitEvent += RoomStartColliderTriggerExitHandler;
		}
		if( roomSwitchCollider != null )
		{
			_roomSwitchColliderTrigger = roomSwitchCollider.GetComponent<ColliderTriggerEvents>();
			_roomSwitchColliderTrigger.TriggerEnterEvent += RoomSwitchColliderTriggerEnterHandler;
		}

		_exitSignObjOff = GameObject.Find( "exitSignOff" );
		_exitSignObjOn = GameObject.Find( "exitSignOn" );
		
		// Only the lit sign is hidden here; SetRoomStateToFinished swaps the two signs.
		if( _exitSignObjOn ){ _exitSignObjOn.SetActive( false ); }

		_roomCompleteSFXClip = Resources.Load( AudioDefs.kSFXRoomComplete ) as AudioClip;

		if( TestDefs.kIsDebugMode == true )
		{
			GameObject debugObj = Instantiate( Resources.Load( "Debug/Debug" ) ) as GameObject;
			debugObj.name = "Debug";
		}		
	}

	void Start()
	{
		// Start runs after every Awake in the scene, so the HUD and the hero have already been
		// found.
		_hudController.SetLevelTimeDisplay( CrossSceneValues.gameTimer );
		_hudController.SetHealthDisplay( Mathf.RoundToInt( _hero.healthPoints ) );
		_hudController.HurtSpriteAlpha = 0.0f;
		_hudController.DeadSpriteAlpha = 0.0f;

		if( PlayerPrefs.HasKey( _kPlayerPrefsBestTime ) == true )
		{
			_hudController.SetBestTimeDisplay( PlayerPrefs.GetFloat( _kPlayerPrefsBestTime ) );
		}

		SetRoomState( eRoomState.ROOM_START );
	}

	void OnDestroy()
	{
		// The kept hero can outlive this controller, because PreLoadSetup destroys this object
		// while only renaming the hero, so the handlers must be removed here.
		_hero.FireEvent -= HeroFireHandler;
		_hero.DamageTakenEvent -= HeroTakenDamageHandler; 
		_hero.DiedEvent -= HeroDied; 
	}

	private void CreateHero()
	{
		// An object named "HeroOld" is the hero renamed by the previous room's PreLoadSetup. When
		// it exists, the new scene's own hero is destroyed and the old one takes back the name, so
		// the player carries over between rooms.
		GameObject hero = GameObject.Find( "Hero" );
		GameObject heroOld = GameObject.Find( "HeroOld" );

		if( heroOld != null )
		{
			heroOld.name = "Hero";
			Destroy( hero );
			hero = heroOld;
		}

		_hero = hero.GetComponent<HeroController>();
		_hero.FireEvent += HeroFireHandler;
		_hero.DamageTakenEvent += HeroTakenDamageHandler; 
		_hero.DiedEvent += HeroDied; 
	}

	void OnApplicationFocus( bool focusStatus )
	{
		Debug.Log( " OnApplicationFocus: " + focusStatus );
		// Losing focus pauses and regaining it resumes. PauseGame ignores calls that would not
		// change the state.
		if( focusStatus == true )
		{
			PauseGame( false );
		}
		else
		{
			PauseGame( true );
		}
	}

	private void PauseGame( bool pause )
	{
		if( pause == true )
		{
			// Both branches act only on a real change, so repeated calls do not reset the time
			// scale or HUD again.
			if( CrossSceneValues.gamePaused == false )
			{
				CrossSceneValues.gamePaused = pause;
				Time.timeScale = 0.0f;
				_hudController.SetPaused( pause ); 
			}
		}
		else
		{
			if( CrossSceneValues.gamePaused == true )
			{
				CrossSceneValues.gamePaused = pause;
				Time.timeScale = 1.0f;
				_hudController.SetPaused( pause ); 
			} 
		}
	}

	void Update()
	{
		// Escape only pauses; resuming happens through regained focus or through firing, in
		// HeroFireHandler.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			PauseGame( true );
		}

		if( _hudController.AreInstructionsDisplayed() == true )
		{
			// Any movement input or a left mouse button press dismisses the instructions.
			if( Input.GetAxis( "Horizontal" ) != 0.0f || Input.GetAxis( "Vertical" ) != 0.0f ||
				Input.GetMouseButton( 0 ) == true )
			{
				_hudController.ShowInstructions( false, true );
			}
		}

		// Time.deltaTime is zero while paused, since timeScale is 0, so the timer stops then too.
		if( CrossSceneValues.gameComplete == false && CrossSceneValues.gameStarted == true )
		{
			CrossSceneValues.gameTimer += Time.deltaTime;
		}

		_hudController.SetLevelTimeDisplay( CrossSceneValues.gameTimer );

		if( _roomState == eRoomState.ROOM_PLAYING )
		{
			CheckLevelComplete();
		}		
	}

	private void CheckLevelComplete()
	{
		// Runs every frame while playing. The room is finished only when no Enemy-tagged object
		// remains and no reconstructor reports canRespawn. For example, zero enemies with one
		// reconstructor still able to respawn returns without any change.
		if( GameObject.FindGameObjectsWithTag( "Enemy" ).Length == 0 )
		{
			GameObject[] enemyReconstructorObjs = GameObject.FindGameObjectsWithTag( "EnemyReconstructor" );

			foreach( GameObject enemyReconstructorObj in enemyReconstructorObjs )
			{
				if( enemyReconstructorObj.GetComponent<EnemyReconstructor>().canRespawn == true )
				{
					return;
				}
			}

			SetRoomState( eRoomState.ROOM_FINISHED );

			// Flags every reconstructor once the room is complete, after the state change above.
			foreach( GameObject enemyReconstructorObj in enemyReconstructorObjs )
			{
				enemyReconstructorObj.GetComponent<EnemyReconstructor>().isRoomComplete = true;
			}
		}
	}

	//=========================================================================================
	// Room Management State Functions
	//=========================================================================================
	
	private void SetRoomState( eRoomState state )
	{
		Debug.Log( "SetRoomState: " + state );
		// The entry actions run before _roomState is stored, so during them the old state is still
		// current.
		switch ( state )
		{
			case eRoomState.ROOM_START:
			{
				SetRoomStateToStart();
				break;
			}
			case eRoomState.ROOM_PLAYING:
			{
				SetRoomStateToPlaying();
				break;
			}
			case eRoomState.ROOM_FINISHED:
			{
				SetRoomStateToFinished();
				break;
			}
		}
		
		_roomState = state;
	}
	
	private void SetRoomStateToStart()
	{
		if( _corridorUpBackDoor != null )
		{
			_corridorUpBackDoor.OpenDoor();
		}

		_hudController.ShowAllLabels( true );

		// The flag lives in CrossSceneValues, so the instructions appear only on the first room
		// start of a run, not after restarts.
		if( CrossSceneValues.instructionsShown == false )
		{
			CrossSceneValues.instructionsShown = true;

			_hudController.ShowInstructions( true, false );
		}
	}
	

	private void SetRoomStateToPlaying()
	{
		if( _corridorUpBackDoor != null )
		{
			_corridorUpBackDoor.CloseDoor();
		}

		// Starts the game timer that Update advances.
		CrossSceneValues.gameStarted = true;

		GameObject[] enemyObjs = GameObject.FindGameObjectsWithTag( "Enemy" );
		
		foreach( GameObject enemyObj in enemyObjs )
		{
			EnemyAI enemy = enemyObj.GetComponent<EnemyAI>();
			
			if( enemy != null )
			{
				// Every Enemy-tagged object with an EnemyAI that is not ALIVE is switched to
				// SPAWN, so the room's enemies appear only once play begins.
				if( enemy.state != EnemyAI.eState.ALIVE )
				{
					enemy.SetState( EnemyAI.eState.SPAWN );
				}
			}
		}
	}
	
	private void SetRoomStateToFinished()
	{
		// The exit door, the sign swap and the completion sound happen only in rooms that have a
		// lower corridor.
		if( _corridorDownFrontDoor != null )
		{
			_corridorDownFrontDoor.OpenDoor();

			if( _exitSignObjOff ){ _exitSignObjOff.SetActive( false ); }
			if( _exitSignObjOn ){ _exitSignObjOn.SetActive( true ); }
			if( _roomCompleteSFXClip ){ Managers.AudioManager.PlaySFX( _roomCompleteSFXClip, false, AudioDefs.kSFXRoomCompleteVol ); }
		}
		
		// Finishing the last room, or any room past it, ends the run.
		if( CrossSceneValues.roomLoaded >= CrossSceneValues.roomCount )
		{
			GameWon();
		}
	}
	
	
	private void GameWon()
	{
		_hudController.ShowAllLabels( false );

		GameObject hudGameOver = Instantiate( Resources.Load( "HUDGameOver" ) ) as GameObject;
		_hudGameOverController = hudGameOver.GetComponent<HUDGameOverController>();

		_hudGameOverController.SetLevelTimeDisplay( CrossSceneValues.gameTimer );		

		// With no saved record, 6000 seconds is used, so any first completion below that becomes
		// the best. For example, a timer of 512.3 is less than 6000, so it is saved.
		float bestTime = PlayerPrefs.HasKey( _kPlayerPrefsBestTime ) ? PlayerPrefs.GetFloat( _kPlayerPrefsBestTime ) : 6000.0f;


		if( CrossSceneValues.gameTimer < bestTime )
		{
			PlayerPrefs.SetFloat( _kPlayerPrefsBestTime, CrossSceneValues.gameTimer );

			_hudGameOverController.SetNewBestTime( true );
		}
		else
		{
			_hudGameOverController.SetNewBestTime( false );
		}

	}

	//=========================================================================================
	// Hero Controller Callbacks
	//=========================================================================================
	private void HeroFireHandler()
	{
		// Firing resumes a paused game.
		if( CrossSceneValues.gamePaused == true )
		{
			PauseGame( false );
		}
	}

	private void HeroTakenDamageHandler( float health, float damage )
	{
		_hudController.SetHealthDisplay( Mathf.RoundToInt( health ) );
		_hudController.DisplayHurtSprite( true ); 
	}

	private void HeroDied( float health, float damage )
	{
		_hudController.SetHealthDisplay( Mathf.RoundToInt( health ) );
		// The hurt sprite is turned off so that only the dead sprite shows while
		// RestartCurrentRoom waits.
		_hudController.DisplayHurtSprite( false ); 

		StartCoroutine( RestartCurrentRoom() );
	}

	//=========================================================================================
	// Collider Trigger Callbacks
	//=========================================================================================

	private void RoomStartColliderTriggerExitHandler( Collider collider )
	{
		// The trigger reports any collider, so only the object named "Hero" counts.
		if ( collider.name != "Hero" )
		{
			return;
		}

		// Play starts only if the hero's z is beyond the trigger's near (minimum z) face. Stepping
		// back out toward the corridor does not start the room.
		if ( collider.transform.position.z > _roomPlayColliderTrigger.collider.bounds.min.z ) 
		{
			_roomPlayColliderTrigger.TriggerExitEvent -= RoomStartColliderTriggerExitHandler;

			SetRoomState( eRoomState.ROOM_PLAYING );
		}
	}

	private void RoomSwitchColliderTriggerEnterHandler( Collider collider )
	{
		if ( collider.name != "Hero" )
		{
			return;
		}

		// The handler is unsubscribed and the trigger disabled so that the next room is loaded
		// only once.
		_roomSwitchColliderTrigger.TriggerEnterEvent -= RoomSwitchColliderTriggerEnterHandler;
		_roomSwitchColliderTrigger.gameObject.SetActive( false );


		if( _corridorDownFrontDoor != null )
		{
			_corridorDownFrontDoor.CloseDoor();
		}

		StartCoroutine( LoadNextRoom() );
	}

	//=========================================================================================
	// Inter-Scene Communication Functions
	//=========================================================================================
	
	private IEnumerator LoadNextRoom()
	{
		Debug.Log( " LoadNextRoom" );		
		// PreLoadSetup runs first, destroying this room and this controller at the end of the
		// frame. The coroutine still proceeds, because the load call and its yield follow within
		// the same frame.
		PreLoadSetup();
		// After the last room, shared values are reset and a room scene is loaded as a full
		// replacement.
		if( CrossSceneValues.roomLoaded >= CrossSceneValues.roomCount )
		{
			CrossSceneValues.ResetAllValues();
			Application.LoadLevel( "Room_" + CrossSceneValues.roomLoaded );
		}
		else
		{
			// Otherwise the index goes up by one, for example from 2 to load "Room_3". That scene
			// is added to the current one, so the kept HUD, hero and renamed corridor carry over
			// into it.
			++CrossSceneValues.roomLoaded;

			Debug.Log( "Loading Room: " + CrossSceneValues.roomLoaded );

			AsyncOperation async = Application.LoadLevelAdditiveAsync( "Room_" + CrossSceneValues.roomLoaded );
			yield return async;	
		}
	}
	
	private IEnumerator RestartCurrentRoom()
	{
		_hudController.DisplayDeadSprite();

		// WaitForSeconds uses scaled time, so the wait stretches while the game is paused.
		yield return new WaitForSeconds( 4.0f );

		// The current hero is destroyed and the scene is reloaded in full. No "HeroOld" exists
		// then, so the new scene's own hero is used.
		PreRestartSetup();

		AsyncOperation async = Application.LoadLevelAsync( "Room_" + CrossSceneValues.roomLoaded );
		yield return async;
	}

	private void PreRestartSetup()
	{
		Destroy( GameObject.Find( "Hero" ) );
	}
	
	private void PreLoadSetup()
	{
		// The new name keeps the hero from being destroyed below, and lets the next scene's
		// CreateHero adopt it.
		_hero.name = "HeroOld";

		// The tagged objects are collected before anything is destroyed. Each Destroy takes effect
		// at the end of the frame.
		GameObject[] zombieObjs = GameObject.FindGameObjectsWithTag( "Zombie" );
		GameObject[] ratObjs = GameObject.FindGameObjectsWithTag( "Rat" );
		GameObject[] ghostObjs = GameObject.FindGameObjectsWithTag( "Ghost" );
		GameObject[] ogreObjs = GameObject.FindGameObjectsWithTag( "Ogre" );
		GameObject[] enemyReconstructorObjs = GameObject.FindGameObjectsWithTag( "EnemyReconstructor" );

		Destroy( GameObject.Find( "Debug" ) );
		Destroy( GameObject.Find( "CorridorUp" ) );
		Destroy( GameObject.Find( "Directional light" ) );
		Destroy( GameObject.Find( "Directional light (orange)" ) );
		Destroy( GameObject.Find( "Room" + CrossSceneValues.roomLoaded ) );
		Destroy( this.gameObject );

		foreach( GameObject zombieObj in zombieObjs )
		{
			Destroy( zombieObj );
		}

		foreach( GameObject ratObj in ratObjs )
		{
			Destroy( ratObj );
		}

		foreach( GameObject ghostObj in ghostObjs )
		{
			Destroy( ghostObj );
		}

		foreach( GameObject ogreObj in ogreObjs )
		{
			Destroy( ogreObj );
		}

		foreach( GameObject enemyReconstructorObj in enemyReconstructorObjs )
		{
			Destroy( enemyReconstructorObj );
		}
		
		GameObject corridorDownObj = GameObject.Find( "CorridorDown" );
		GameObject nextRoomFakeFloorPlaneObj = GameObject.Find( "NextRoomFakeFloorPlane" );
		
		if( corridorDownObj != null )
		{
			// The lower corridor and the fake floor are renamed rather than destroyed, so that
			// PostLoadSetup in the next room can find them.
			corridorDownObj.name = "CorridorDownOld";
		}
		if( nextRoomFakeFloorPlaneObj != null )
		{
			nextRoomFakeFloorPlaneObj.name = "NextRoomFakeFloorPlaneOld";
		}
	}
	
	private void PostLoadSetup()
	{
		// The previous room's lower corridor becomes this room's upper corridor. The scene's own
		// upper corridor is discarded, along with the old fake floor plane.
		GameObject corridorDownObj = GameObject.Find( "CorridorDownOld" );
		GameObject nextRoomFakeFloorPlaneObj = GameObject.Find( "NextRoomFakeFloorPlaneOld" );
		
		if( corridorDownObj != null )
		{
	
			GameObject corridorUpObj = GameObject.Find( "CorridorUp" );
			// Destroy waits for the frame's end, so the scene's own corridor gives up its name now
			// and Awake's lookup finds only this one.
			if( corridorUpObj ){ corridorUpObj.name = "CorridorUpOld"; }
			Destroy( corridorUpObj );
			corridorDownObj.name = "CorridorUp";
		}
		if( nextRoomFakeFloorPlaneObj != null )
		{
			Destroy( nextRoomFakeFloorPlaneObj );
		}
	}
}
