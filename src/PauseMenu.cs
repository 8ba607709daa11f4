/*
 * Pause menu that toggles with Escape by freezing Time.timeScale. Before it leaves the scene it
 * saves the player, sun, inventory and lights and unloads both chunk loaders.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public GameObject _pauseMenuUI, _backGroundMapLoader, _frontMapLoader, _starsLight, _sunLight;
    [HideInInspector]
    public bool _isPaused;
    public Player pm;
    public SunMovement sm;
    private LoadManager lm1, lm2;
    public Inventory i;
    private SunLight sl1, sl2;
    private void Awake()
    {
        // Each assigned object must carry the component fetched here, or the later saves and
        // unloads throw.
        lm1 = _backGroundMapLoader.GetComponent<LoadManager>();
        lm2 = _frontMapLoader.GetComponent<LoadManager>();
        sl1 = _starsLight.GetComponent<SunLight>();
        sl2 = _sunLight.GetComponent<SunLight>();
    }
    // Start is called before the first frame update
    private void Start()
    {
        _pauseMenuUI.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(_isPaused)
                Resume();
            else
                Pause();
        }
    }
    public void Resume()
    {
        _pauseMenuUI.SetActive(false);
        Time.timeScale = 1f;
        _isPaused = false;
    }
    public void Pause()
    {
        _pauseMenuUI.SetActive(true);
        Time.timeScale = 0f;
        _isPaused = true;
    }
    public void MainMenu()
    {
        // Time scale is restored before loading, because it is global and would otherwise stay at
        // 0 in the next scene.
        Time.timeScale = 1f;
        _isPaused = false;
        SaveEverything();
        SceneManager.LoadScene(0);
    }
    public void SaveEverything()
    {
        pm.SavePlayer();
        sm.SaveData();
        // UnloadAll on both loaders makes every loaded chunk run its own Unload; Player.Death also
        // calls this method before loading scene 1.
        lm1.UnloadAll();
        lm2.UnloadAll();
        i.SaveInventory();
        sl1.SaveLight();
        sl2.SaveLight();
    }
    public void Quit()
    {
        Application.Quit();
    }
}
