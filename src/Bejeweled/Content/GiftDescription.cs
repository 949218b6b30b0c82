using System;
using System.Reflection;
using Lanronix.Facebook;
using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// One kind of gift or request: what it grants, how long it waits unaccepted, how often it may
    /// be sent (per period and per friend) and how it is named and shown.
    /// </summary>
    public class GiftDescription : ScriptableObject, IContentItem
    {
        public enum GiftRestrictionType
        {
            None,
            TimeSpan,
            LifeTime,
            Custom
        }

        public string _Key;
        public GiftRestrictionType Restriction;
        /// <summary>Zero or less: never expires.</summary>
        public int ExpirationInDays;
        public int _RestrictionPeriodHours;
        public int _GiftLimitPerPeriod;
        public int _AskLimitPerPeriod;
        public int _GiftLimitPerFriend;
        public int _AskLimitPerFriend;
        /// <summary>For Custom: "Type.Method", a static method that answers whether a send may go.</summary>
        public string _CustomRestriction;
        public string _ItemKey;
        public int _ItemQuantity;
        public string _NameSingular;
        public string _NamePlural;
        public string _OpenGraphObjectId;
        public Sprite SupplementalSprite;

        public bool MethodResult { get; private set; }

        public string Key()
        {
            return _Key;
        }

        public string NameSingular()
        {
            return App.Localizer.GetLocalizedString(_NameSingular);
        }

        public string NamePlural()
        {
            return App.Localizer.GetLocalizedString(_NamePlural);
        }

        public string GetOpenGraphObjectId()
        {
            return _OpenGraphObjectId;
        }

        public long GetRestrictionPeriodInSeconds()
        {
            return _RestrictionPeriodHours * 3600L;
        }

        /// <summary>Zero or less: no cap.</summary>
        public int GetLimitPerPeriod(RequestType type)
        {
            return type == RequestType.Ask ? _AskLimitPerPeriod : _GiftLimitPerPeriod;
        }

        public int GetLimitPerFriend(RequestType type)
        {
            return type == RequestType.Ask ? _AskLimitPerFriend : _GiftLimitPerFriend;
        }

        /// <summary>
        /// Runs the custom restriction; MethodResult is its answer, false when it cannot be found.
        /// </summary>
        public void Execute()
        {
            MethodResult = false;
            int dot = _CustomRestriction == null ? -1 : _CustomRestriction.LastIndexOf('.');
            Type type = dot < 0 ? null : typeof(GiftDescription).Assembly.GetType(_CustomRestriction.Substring(0, dot));
            MethodInfo method = type == null ? null : type.GetMethod(_CustomRestriction.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (method != null && method.ReturnType == typeof(bool))
            {
                MethodResult = (bool)method.Invoke(null, null);
            }
        }

        /// <summary>
        /// Grants what the gift holds to the local player; a gift with no item grants nothing.
        /// </summary>
        public void Award()
        {
            InventoryItem item = InventoryItem.FromString(_ItemKey);
            if (item != null)
            {
                App.LocalPlayer.Profile.GetInventory().AddInventory(item, _ItemQuantity);
            }
        }
    }
}
