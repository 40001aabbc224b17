using System;
using System.Collections.Generic;

/// <summary>
/// The world game's levels and AR cards.
/// </summary>
[Serializable]
public class GameLevelConfig
{
    public List<Levels.LevelConfig> levelConfigs;
    public List<Levels.ArCard> arCards;
}
