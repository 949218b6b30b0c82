using System;
using System.Xml.Serialization;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// Player save ID: either a generated GUID or a social network id.
    /// </summary>
    public class ID : Endure.Persistable<ID>
    {
        public override bool SupportsUnityJson() { return false; }

        public ID() : base()
        {

        }

        public static string GetLocalUID()
        {
            return platform.GetLocalUID();
        }

        static UnityPlatform.BejeweledStarsUnityPlatform platform = UnityPlatform.StaticUnityPlatform.Get();
        static string generatedGUID = null;

        public static string GetGeneratedGUID()
        {
            // The generated GUID is fetched from the platform once and then reused for the life of
            // the process.
            if (generatedGUID == null)
            {
                generatedGUID = platform.GetGeneratedGUID();
            }

            return generatedGUID;
        }

        private void generateID()
        {
            SetID(GetGeneratedGUID());
        }

        public void SetID(string id)
        {
            // Unlike the StringValue setter, this marks the data as changed.
            playerID = id;
            OnDataChanged();
        }

        public override bool IsSecurityEnabled() { return false; }
        private string playerID;

        public int timesIDChanged = 0;

        public string StringValue
        {
            get 
            { 
                if(string.IsNullOrEmpty(playerID))
                    generateID();

                return playerID; 
            }

            set { playerID = value; } //Use set instead of SetID as to not create a loop
                //This does NOT call OnDataChanged. The calling method must do this.
        }
        
        public string GeneratedID
        {
            get 
            {
                return GetGeneratedGUID();
            }
            set { generatedGUID = value; }
        }

        public bool IsSocial
        {
            get { return IsSocialID(playerID); }
        }

        /// <summary>
        /// The rule is only whether a dash is present: "12345" counts as social, a GUID with dashes
        /// does not, and null does not.
        /// </summary>
        public static bool IsSocialID(string id)
        {
            if (id == null)
                return false;

            //We are a social ID if we do NOT have a dash; GUIDs have dashes
            return (id.IndexOf("-") == -1);
        }
    }
}
