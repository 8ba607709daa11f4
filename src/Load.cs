using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Main menu save slots. Slot numbers start at 1; _newGame tells every scene script which slot's
/// files to use.
/// </summary>
public class Load : MonoBehaviour
{
    public static int _newGame;
    public List<string> _gameTexts = new List<string>();
    public TMP_InputField _nameField;
    public GameObject[] _gameButtons;

    private void Awake()
    {
        // Scene 0's own world is slot 0 and is wiped at its start; any other number would let the
        // menu's chunks be saved into the last played slot.
        _newGame = 0;
    }
    private void Start()
    {
        if (File.Exists(Application.persistentDataPath + "/GameData/data"))
        {
            _gameTexts = SaveSystem.LoadGames()._gameTexts;
        }
        // One button per saved game, labelled with its name; the rest stay hidden.
        for (int b = 0; b < _gameButtons.Length; b++)
        {
            _gameButtons[b].SetActive(b < _gameTexts.Count);
            if (b < _gameTexts.Count)
            {
                _gameButtons[b].GetComponentInChildren<TextMeshProUGUI>().text = _gameTexts[b];
            }
        }
    }
    public void NewGame()
    {
        _gameTexts.Add(_nameField.text);
        SaveSystem.SaveGames(this);
        StartGame(_gameTexts.Count - 1);
    }
    public void StartGame(int index)
    {
        _newGame = index + 1;
        SceneManager.LoadScene(2);
    }
}
