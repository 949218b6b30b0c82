/*
 * Gives each named constellation description static access through a sealed content map built on
 * GenericContentMap, with ConstellationList as the list asset and ConstellationDescription as the
 * item type. Every public static property reads a private readonly field of the single Instance
 * from the base class. These properties address constellations by name, while ConstellationData
 * walks Constellations.All.Items() by position. Reordering the fields here therefore changes no
 * progress index.
 */
using Bejeweled.Content;
using Bejeweled.Content.Proto.Constellations;
using UnityEngine;

namespace Bejeweled
{
    public sealed class Constellations : GenericContentMap<Constellations, ConstellationList, ConstellationDescription> 
	{
        /// <summary>
        /// Same value as ConstellationList.ResourceFile.
        /// </summary>
        private static readonly string ResourceFile = "AllConstellations_List";

        private readonly ConstellationDescription _Pegasus;        
        /// <summary>
        /// Reads through Instance on every access, so each read depends on Instance being available
        /// at that moment.
        /// </summary>
        public static ConstellationDescription Pegasus
        {
            get{ return Instance._Pegasus; }            
        }

        private readonly ConstellationDescription _RainDeer;        
        public static ConstellationDescription RainDeer
        {
            get{ return Instance._RainDeer; }            
        }

        private readonly ConstellationDescription _WildBull;        
        public static ConstellationDescription WildBull
        {
            get{ return Instance._WildBull; }            
        }

        private readonly ConstellationDescription _PhoenixPrism;        
        public static ConstellationDescription PhoenixPrism
        {
            get{ return Instance._PhoenixPrism; }            
        }

        private readonly ConstellationDescription _Starwhal;        
        public static ConstellationDescription Starwhal
        {
            get{ return Instance._Starwhal; }            
        }

        private readonly ConstellationDescription _Felix;        
        public static ConstellationDescription Felix
        {
            get{ return Instance._Felix; }            
        }

        private readonly ConstellationDescription _Corvus;        
        public static ConstellationDescription Corvus
        {
            get{ return Instance._Corvus; }            
        }

        /// <summary>
        /// The gem-named entries from here down are separate descriptions of the same type, each
        /// carrying its own ConstellationDescription fields such as star counts and rewards.
        /// </summary>
        private readonly ConstellationDescription _BlueGem;        
        public static ConstellationDescription BlueGem
        {
            get{ return Instance._BlueGem; }            
        }

        private readonly ConstellationDescription _GreenGem;        
        public static ConstellationDescription GreenGem
        {
            get{ return Instance._GreenGem; }            
        }

        private readonly ConstellationDescription _OrangeGem;        
        public static ConstellationDescription OrangeGem
        {
            get{ return Instance._OrangeGem; }            
        }

        private readonly ConstellationDescription _RedGem;        
        public static ConstellationDescription RedGem
        {
            get{ return Instance._RedGem; }            
        }

        private readonly ConstellationDescription _PurpleGem;        
        public static ConstellationDescription PurpleGem
        {
            get{ return Instance._PurpleGem; }            
        }

        private readonly ConstellationDescription _YellowGem;        
        public static ConstellationDescription YellowGem
        {
            get{ return Instance._YellowGem; }            
        }

        private readonly ConstellationDescription _WhiteGem;        
        public static ConstellationDescription WhiteGem
        {
            get{ return Instance._WhiteGem; }            
        }

        /// <summary>
        /// RedSkyGem and BlueBatGem follow the colour gems only in field order; ConstellationList
        /// orders descriptions by SortOrderValue, not by the order of these fields.
        /// </summary>
        private readonly ConstellationDescription _RedSkyGem;        
        public static ConstellationDescription RedSkyGem
        {
            get{ return Instance._RedSkyGem; }            
        }

        private readonly ConstellationDescription _BlueBatGem;        
        public static ConstellationDescription BlueBatGem
        {
            get{ return Instance._BlueBatGem; }            
        }

    }
}
