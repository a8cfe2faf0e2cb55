/*
 * Handles the player hero: firing the current gun while the left mouse button is held, taking
 * damage and dying, and moving the camera on death. Start equips the assault rifle, and each
 * shot's recoil is routed back into the camera's vertical mouse look before FireEvent is raised.
 * ApplyDamage lowers health and raises either DamageTakenEvent or DiedEvent, plays a hurt sound,
 * and on death locks movement and looking and tweens the camera into a fallen pose.
 */
using UnityEngine;

public class HeroController : MonoBehaviour
{
    public delegate void FireHandler();
    public delegate void TakeDamageHandler( float health, float damage );

    public event FireHandler FireEvent;
    public event TakeDamageHandler DamageTakenEvent;
    /// <summary>
    /// Shares the damage signature; when it fires, health is always 0.
    /// </summary>
    public event TakeDamageHandler DiedEvent;

    public float healthPoints = 100.0f;
    private GunBase _currentGun;
    protected AudioClip _hurtSFXClip;
    protected RigidbodyFPSController _fpsController;
    private Camera _heroViewCamera;
    private MouseLook _mouseLookX;
    private MouseLook _mouseLookY;
    private bool _isDead;

    /// <summary>
    /// Camera local position and relative rotation used for the fallen pose.
    /// </summary>
    private Vector3 _HeroDeadCameraPosition = new Vector3( -1f, -0.6f, 0f );
    private Vector3 _HeroDeadCameraRotationOffset = new Vector3( 0f, 0f, 45f );

    private void Awake()
    {
        _fpsController = GetComponentInChildren<RigidbodyFPSController>();
        _heroViewCamera = Camera.main;
        // Horizontal look sits on the hero root and vertical look on the Main Camera child, so
        // recoil and death disable each one separately.
        _mouseLookX = GetComponent <MouseLook>();
        _mouseLookY = transform.Find( @"Main Camera").GetComponent <MouseLook>();

        _hurtSFXClip = (AudioClip)Resources.Load( AudioDefs.kSFXHeroHurt );
    }

    private void Start()
    {
        SetGun( eGunType.ASSAULT_RIFLE );
    }

    private void OnDestroy()
    {
        if( _currentGun != null )
        {
            _currentGun.FireEvent -= GunFireHandler;
        }
    }

    private void Update()
    {
        // Held-button fire; TryFire is called every frame and the gun decides whether a shot
        // actually happens.
        if( Input.GetMouseButton( 0 ) && !_isDead )
        {
            _currentGun.TryFire();
        }

        if( Input.GetAxis( @"Mouse X" ) != 0f || Input.GetAxis( @"Mouse Y" ) != 0f )
        {
            if( !Screen.lockCursor )
            {
                // Any mouse movement re-locks the cursor, for example after it was released by a
                // pause.
                Screen.lockCursor = true;
            }
        }
    }

    private void SetGun(eGunType type)
    {
        //Check if the same type of gun is already set.
        if( _currentGun != null )
        {
            // Re-equipping the same gun type does nothing, so the existing instance and its
            // subscription are kept.
            if( _currentGun.type == type)
            {
                return;
            }

            // Unsubscribes before destroying so the old gun no longer calls GunFireHandler.
            _currentGun.FireEvent -= GunFireHandler;
            Destroy( _currentGun.gameObject );
            _currentGun = null;
        }

        var prefab = string.Empty;

        switch (type)
        {
            case eGunType.ASSAULT_RIFLE:
                prefab = @"AssaultRifle";
                break;
        }

        // Loads the gun prefab from the Resources/Guns folder by the name chosen above.
        var gunObj = Instantiate( Resources.Load( @"Guns/" + prefab ) ) as GameObject;
        _currentGun = gunObj.GetComponent<GunBase>();

        // Parenting to the camera with zero local offsets makes the gun follow the view exactly.
        gunObj.transform.parent = _heroViewCamera.transform;
        gunObj.transform.localPosition = Vector3.zero;
        gunObj.transform.localRotation = Quaternion.identity;
        _currentGun.FireEvent += GunFireHandler;

    }

    public void ApplyDamage( ApplyDamageArgs args )
    {
        // Damage after death is ignored, so the death events and sound happen once.
        if( _isDead )
        {
            return;
        }

        // With god mode on, health never drops, but the hurt event and sound still play.
        if( TestDefs.kGodMode == false )
        {
            healthPoints -= args.damagePoints;
        }

        if( healthPoints <= 0 )
        {
            healthPoints = 0;
            // Die runs before DiedEvent, so listeners see the hero already locked.
            Die();

            if( DiedEvent != null )
            {
                DiedEvent( healthPoints, args.damagePoints );
            }
        }
        else
        {
            if( DamageTakenEvent != null )
            {
                DamageTakenEvent( healthPoints, args.damagePoints );
            }
        }

        if( _hurtSFXClip )
        {
            // Pitch varies by up to 5 percent per hit so repeated hurt sounds differ.
            var pitchVariance = UnityEngine.Random.Range( 0.95f, 1.05f );
            Managers.AudioManager.PlaySFX( _hurtSFXClip, false, AudioDefs.kSFXHeroHurtVol, pitchVariance );
        }
    }

    private void Die() {
        Debug.Log ("Dead!");
        _isDead = true;

        _fpsController.speed = 0f;
        // Both look components are disabled because MouseLook writes localRotation every frame and
        // would override the death camera tween.
        _mouseLookX.enabled = false;
        _mouseLookY.enabled = false;

        SetHeroCameraToDead( _HeroDeadCameraPosition, _HeroDeadCameraRotationOffset );
    }

    public void SetHeroCameraToDead( Vector3 newPos, Vector3 rotOffset )
    {
        var deadConfig = new GoTweenConfig();
        // The position moves to an absolute local target, while the rotation offset is added to
        // the current angles.
        deadConfig.localPosition( newPos, false);
        deadConfig.localEulerAngles( rotOffset, true);
        deadConfig.setEaseType(GoEaseType.QuadIn);
        Go.to(_heroViewCamera.transform, 0.6f, deadConfig);
    }

    private void GunFireHandler( float recoil )
    {
        // Recoil is added to the vertical look angle, so a positive value tilts the view upward on
        // the next look update.
        _mouseLookY.ApplyAngle( new Vector2( 0f, recoil ) );

        if( FireEvent != null )
        {
            FireEvent();
        }
    }

}
