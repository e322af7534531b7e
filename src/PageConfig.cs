/*
 * Page title, ordered game list and analytics id, filled from the JSON config.
 */
using System;
using System.Collections.Generic;

namespace FeaturedGamesPageGenerator
{
    [Serializable]
    public class PageConfig
    {
        public string PageTitle;
        public List<GameConfig> GameConfigList = new List<GameConfig>();
        public string MeasurementId;
    }
}
