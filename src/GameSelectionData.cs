/*
 * Serializable wrapper that copies the list of game texts out of Load.
 */
using System.Collections.Generic;

[System.Serializable]
public class GameSelectionData
{
    public List<string> _gameTexts;

    public GameSelectionData(Load load)
    {
        _gameTexts = load._gameTexts;
    }
}
