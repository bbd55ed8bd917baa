using UnityEngine;

namespace lemon{
/// <summary>
/// Player ID
/// 
/// Some interface to define the different IDs that a user can have
/// </summary>
public class PlayerID
{
    public PlayerID()
    {
        // Local IDs come from a static counter, so each instance gets the next number, starting at
        // 0, unique only within this run.
        lemonIdentifier = ms_identifiersCount++;
        // Every player starts with a development ID holding fixed values.
        developmentID = new PlatformId("CUAC", "Dev");
    }

    //Local ID
    public int lemonIdentifier { get; private set; }

    /// <summary>
    /// A unique name that the player can access
    /// </summary>
    public string name { get; protected set; }

    private static int ms_identifiersCount = 0;


    /// <summary>
    /// Player ID of other systems
    /// </summary>
    public PlatformId steamID { get; protected set; }
    public PlatformId twitterID { get; protected set; }
    public PlatformId twitchID { get; protected set; }
    public PlatformId developmentID { get; protected set; }

    private bool IsActive()
    {
        return false;
    }


    public class PlatformId
    {
        public string id;
        public string screenName;

        public PlatformId(string id, string screenName)
        {
            this.id = id;
            this.screenName = screenName;
        }
    }



}

}
