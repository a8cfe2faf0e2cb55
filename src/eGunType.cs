/// <summary>
/// An enum of gun types whose only member is ASSAULT_RIFLE.
/// </summary>
public enum eGunType
{
	ASSAULT_RIFLE
}
