/*
 * One game's name, description, store identifiers and icon address, filled from JSON config.
 */
using System;

namespace FeaturedGamesPageGenerator
{
    [Serializable]
    public class GameConfig
    {
        public string Name;
        public string Description;
        public string AndroidPackageName;
        public string IOSAppStoreId;
        public string IconUrl;
    }
}
