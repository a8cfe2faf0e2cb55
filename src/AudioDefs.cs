/*
 * Holds the audio resource paths and playback volumes that the game components read as statics.
 * They load clips with Resources.Load and pass them to the audio manager's PlaySFX. Each path is
 * the shared folder prefix joined to a clip name, and each effect has a matching volume field
 * below. The class derives from ScriptableObject but is used only through its static members.
 */
using UnityEngine;

public class AudioDefs : ScriptableObject {

	//background track(s)
	private static string _kAudioResourcePath = "Audio/";
	private const string kSndTrkAmbientName = "ambient";
	/// <summary>
	/// Static initializers run in the order they are written, so the prefix field must stay
	/// declared above every path built from it. If it were initialized later, the concatenation
	/// would see null and give only the bare clip name.
	/// </summary>
	public static string kSndTrkAmbient = _kAudioResourcePath + kSndTrkAmbientName;
	/// <summary>
	/// Volume paired with the ambient track path. The shown volume values lie between 0.35 and 1.0.
	/// </summary>
	public static float kSndTrkAmbientVol = 0.9f;
	
	//sound effects
	private const string kSFXGunFireName = "ak47_new";
	public static string kSFXGunFire = _kAudioResourcePath + kSFXGunFireName;

    private const string kSFXHeroHurtName = "heroHurt";
    public static string kSFXHeroHurt = _kAudioResourcePath + kSFXHeroHurtName;

    private const string kSFXBlockExplodeName = "blockSplosh";
    public static string kSFXBlockExplode = _kAudioResourcePath + kSFXBlockExplodeName;

    private const string kSFXBlockHitName = "blockHit";
    public static string kSFXBlockHit = _kAudioResourcePath + kSFXBlockHitName;

    private const string kSFXEnemyExplodeName = "blocksFallApart";
    public static string kSFXEnemyExplode = _kAudioResourcePath + kSFXEnemyExplodeName;

    private const string kSFXDoorCloseName = "doorClose";
    public static string kSFXDoorClose = _kAudioResourcePath + kSFXDoorCloseName;

    private const string kSFXDoorOpenName = "doorOpen";
    public static string kSFXDoorOpen = _kAudioResourcePath + kSFXDoorOpenName;

    private const string kSFXRoomCompleteName = "roomComplete";
    public static string kSFXRoomComplete = _kAudioResourcePath + kSFXRoomCompleteName;

    private const string kSFXZombieName = "morrissey";
    public static string kSFXZombie = _kAudioResourcePath + kSFXZombieName;

    private const string kSFXRatName = "rat";
    public static string kSFXRat = _kAudioResourcePath + kSFXRatName;

    private const string kSFXGhostName = "ghost";
    public static string kSFXGhost = _kAudioResourcePath + kSFXGhostName;

    private const string kSFXOgreName = "ogre";
    public static string kSFXOgre = _kAudioResourcePath + kSFXOgreName;

    private const string kSFXSpawnName = "spawn";
    public static string kSFXSpawn = _kAudioResourcePath + kSFXSpawnName;

    private const string kSFXPrincessName = "princess";
    public static string kSFXPrincess = _kAudioResourcePath + kSFXPrincessName;

	// volumes for the individual sfx
	public static float kSFXGunFireVol = 0.35f;
    /// <summary>
    /// Each volume is passed as the third argument to PlaySFX and is read at call time, so a change
    /// made at runtime affects only later plays.
    /// </summary>
    public static float kSFXHeroHurtVol = 0.8f;
    public static float kSFXBlockExplodeVol = 0.35f;
    public static float kSFXBlockHitVol = 0.35f;
    public static float kSFXEnemyExplodeVol = 0.75f;
    public static float kSFXDoorCloseVol = 1.0f;
    public static float kSFXDoorOpenVol = 1.0f;
    public static float kSFXRoomCompleteVol = 1.0f;
    public static float kSFXZombieVol = 1.0f;
    public static float kSFXRatVol = 1.0f;
    public static float kSFXGhostVol = 1.0f;
    public static float kSFXOgreVol = 1.0f;
    public static float kSFXSpawnVol = 0.75f;
    public static float kSFXPrincessVol = 1.0f;

}
