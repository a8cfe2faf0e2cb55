using UnityEngine;

/// <summary>
/// Builds the scenes in code, as the Unity editor's scene files hold them: MainMenu, and Room_1 to
/// Room_6 from one function. Room N lies one room length further along z than room N-1, so that its
/// down corridor stands where room N+1's up corridor would.
/// </summary>
public static class Scenes
{
    public const float kRoomLength = 30f;
    // Walls stand 4 m high, since a knocked block can rise above 3 m; a door is 2.6 m high.
    private const float kWallHeight = 4f, kDoorHeight = 2.6f;

    private static readonly string[][] _kEnemies =
    {
        new[] { "Zombie" }, new[] { "Rat", "Zombie" }, new[] { "Ghost" }, new[] { "Ogre" }, new[] { "Zombie", "Ghost" },
    };

    public static void Register()
    {
        Engine.RegisterScene( "MainMenu", BuildMainMenu );
        for( int n = 1; n <= CrossSceneValues.roomCount; n++ )
        {
            int room = n;
            Engine.RegisterScene( "Room_" + room, () => BuildRoom( room ) );
        }
    }

    private static void BuildMainMenu()
    {
        new GameObject( "Managers" ).AddComponent<Managers>();
        new GameObject( "MainMenuController" ).AddComponent<MainMenuController>();
        new GameObject( "VersionText" ).AddComponent<tk2dTextMesh>();
    }

    private static void BuildRoom( int room )
    {
        float z = ( room - 1 ) * kRoomLength;
        new GameObject( "Managers" ).AddComponent<Managers>();

        // The hero starts in the up corridor, facing +z, toward the room.
        GameObject hero = Box( "Hero", null, new Vector3( 0f, 0.5f, z - 8f ), Vector3.one );
        hero.AddComponent<HeroController>();
        hero.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
        hero.AddComponent<Rigidbody>();
        hero.AddComponent<RigidbodyFPSController>();
        GameObject camera = Obj( "Main Camera", hero, new Vector3( 0f, 0.4f, 0f ), Vector3.one );
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;

        new GameObject( "GameController" ).AddComponent<GameController>();

        Corridor( "CorridorUp", z - 5f );
        Corridor( "CorridorDown", z + 25f );

        GameObject roomObj = Obj( "Room" + room, null, new Vector3( 0f, 0f, z + 10f ), Vector3.one );
        Box( "Floor", roomObj, new Vector3( 0f, -0.5f, 0f ), new Vector3( 10f, 1f, 20f ) );
        Walls( roomObj, 5f, 20f );
        // An end wall at each corridor, with a doorway the corridor's width where its door stands,
        // closed above the door's height so that no knocked block flies over a closed door.
        foreach( float end in new[] { -10f, 10f } )
        {
            foreach( float side in new[] { -1f, 1f } )
            {
                Box( "Wall", roomObj, new Vector3( side * 3.75f, kWallHeight / 2f, end ), new Vector3( 3.5f, kWallHeight, 0.5f ) );
            }
            Box( "Wall", roomObj, new Vector3( 0f, ( kDoorHeight + kWallHeight ) / 2f, end ), new Vector3( 4f, kWallHeight - kDoorHeight, 0.5f ) );
        }
        Trigger( "RoomPlayCollider", roomObj, new Vector3( 0f, 1f, -8f ), new Vector3( 10f, 2f, 2f ) );
        // Stands inside the down corridor.
        Trigger( "RoomSwitchCollider", roomObj, new Vector3( 0f, 1f, 15f ), new Vector3( 4f, 2f, 2f ) );
        Obj( "exitSignOff", roomObj, new Vector3( 0f, 2.5f, 10f ), Vector3.one );
        Obj( "exitSignOn", roomObj, new Vector3( 0f, 2.5f, 10f ), Vector3.one );
        Obj( "NextRoomFakeFloorPlane", null, new Vector3( 0f, 0f, z + 40f ), Vector3.one );

        string[] kinds = room < 6 ? _kEnemies[room - 1] : new[] { "Princess" };
        for( int i = 0; i < kinds.Length; i++ )
        {
            Vector3 position = new Vector3( 3f * ( 2 * i - kinds.Length + 1 ) + 1f, 0.5f, z + 16f );
            GameObject enemy = Object.Instantiate( Resources.Load( "Enemies/" + kinds[i] ), position, Quaternion.AngleAxis( 180f, Vector3.up ) ) as GameObject;
            enemy.name = kinds[i];
        }
    }

    // Each corridor carries its own floor and side walls, a FrontDoor toward the room before it
    // and a BackDoor toward the room after it.
    private static void Corridor( string name, float z )
    {
        GameObject corridor = Obj( name, null, new Vector3( 0f, 0f, z ), Vector3.one );
        Box( "Floor", corridor, new Vector3( 0f, -0.5f, 0f ), new Vector3( 4f, 1f, 10f ) );
        Walls( corridor, 2f, 10f );
        foreach( string doorName in new[] { "FrontDoor", "BackDoor" } )
        {
            GameObject door = Obj( doorName, corridor, new Vector3( 0f, kDoorHeight / 2f, doorName == "FrontDoor" ? -5f : 5f ), Vector3.one );
            Box( "Mesh", door, Vector3.zero, new Vector3( 4f, kDoorHeight, 0.2f ) );
            door.AddComponent<Door>();
        }
    }

    // Two side walls beside a floor of the given half width and length.
    private static void Walls( GameObject parent, float halfWidth, float length )
    {
        foreach( float side in new[] { -1f, 1f } )
        {
            Box( "Wall", parent, new Vector3( side * ( halfWidth + 0.25f ), kWallHeight / 2f, 0f ), new Vector3( 0.5f, kWallHeight, length ) );
        }
    }

    private static GameObject Obj( string name, GameObject parent, Vector3 localPosition, Vector3 localScale )
    {
        GameObject obj = new GameObject( name );
        if( parent != null )
        {
            obj.transform.parent = parent.transform;
        }
        obj.transform.localPosition = localPosition;
        obj.transform.localScale = localScale;
        return obj;
    }

    private static GameObject Box( string name, GameObject parent, Vector3 localPosition, Vector3 localScale )
    {
        GameObject obj = Obj( name, parent, localPosition, localScale );
        obj.AddComponent<BoxCollider>();
        return obj;
    }

    private static void Trigger( string name, GameObject parent, Vector3 localPosition, Vector3 localScale )
    {
        GameObject obj = Box( name, parent, localPosition, localScale );
        obj.layer = 2;
        obj.GetComponent<BoxCollider>().isTrigger = true;
        obj.AddComponent<ColliderTriggerEvents>();
    }
}
