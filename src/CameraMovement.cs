/*
 * Makes the camera follow target with smoothing, and at start moves it to the saved player
 * position, with 10 added to z, when a save exists for the slot in Load._newGame.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraMovement : MonoBehaviour
{
    public Vector3 _offset;
    public float _smoothSpeed = 0.125f;
    public Transform target;
    private int _newGame;

    private void Start()
    {
        _newGame = Load._newGame;
        
        if (File.Exists(Application.persistentDataPath + "/Player" + _newGame + "/data"))
        {
            PlayerData data = SaveSystem.LoadPlayer(_newGame);

            float x = data._position[0];
            float y = data._position[1];
            float z = data._position[2]+10;

            Vector3 playerPosition;
            playerPosition.x = x;
            playerPosition.y = y;
            playerPosition.z = z;

            gameObject.transform.position = playerPosition;
        }
    }

    private void FixedUpdate()
    {
        Vector3 desiredPosition = target.position + _offset;

        // Each physics step covers _smoothSpeed of the remaining distance: at 0.125 and 8 units
        // away it moves 1 unit, then 0.875, and so on.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, _smoothSpeed);
        transform.position = smoothedPosition;
    }
}
