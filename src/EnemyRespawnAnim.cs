/*
 * Plays a one-shot spawn effect: a column scales out from near-zero width and the spawn sound
 * plays. When the tween ends, AnimCompleteEvent fires and the object destroys itself.
 */
using UnityEngine;

public class EnemyRespawnAnim : MonoBehaviour 
{
	public delegate void AnimCompleteHandler();
	public event AnimCompleteHandler AnimCompleteEvent;

	private const float _kColumnAnimDur = 0.3f;
	private const float _kColumnScale = 0.2f;

	private GameObject _columnObj;

    protected AudioClip _spawnSFXClip;

	// ===============================
	// Unity hooks 
	// ===============================

	void Awake()
	{
		_columnObj = transform.Find("SpawnColumn").gameObject;

        _spawnSFXClip = Resources.Load(AudioDefs.kSFXSpawn) as AudioClip;
	}
	
	// ===============================
	// Public methods
	// ===============================

	public void Animate()
	{
		// The column keeps its height while X and Z are flattened. The tween then takes all three
		// axes to 0.2, linearly over 0.3 seconds.
		_columnObj.transform.localScale = new Vector3(0.001f, _columnObj.transform.localScale.y, 0.001f);
		Go.to(_columnObj.transform, _kColumnAnimDur, new GoTweenConfig().scale(Vector3.one * _kColumnScale, false).setEaseType(GoEaseType.Linear).onComplete(AnimComplete));

        if (_spawnSFXClip)
            Managers.AudioManager.PlaySFX(_spawnSFXClip, false, AudioDefs.kSFXSpawnVol);
	}

	// ===============================
	// Private methods
	// ===============================

	private void AnimComplete(AbstractGoTween tween)
	{
		// Listeners must subscribe before Animate, as EnemyAI does, because the event fires once,
		// just before the object is destroyed.
		if (AnimCompleteEvent != null)
			AnimCompleteEvent();
		Destroy(gameObject);
	}
}
