/*
 * Sprint toggles the player's _sprint flag and shows its state on the button: grey while
 * sprinting, white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHandler : MonoBehaviour
{
    public Player pm;
    
    private Button button;
    private void Awake() 
    {
        button = GetComponent<Button>();
    }

    public void Sprint()
    {
        if (pm._sprint)
        {
            pm._sprint = false;
            var colors = button.colors;
            colors.normalColor = new Color(1f, 1f, 1f);
            button.colors = colors;
            
            // Disabling and re-enabling the Button makes it apply its colour state again, so the
            // new normal colour shows at once.
            button.enabled = false;
            button.enabled = true;
            
        }
        else 
        {
            pm._sprint = true;
            var colors = button.colors;
            colors.normalColor = new Color(0.5f, 0.5f, 0.5f);
            button.colors = colors;
            
            button.enabled = false;
            button.enabled = true;

        }   
    }
}
