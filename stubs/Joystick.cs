// Stand-in for the on-screen joystick asset that DynamicJoystick, FixedJoystick and FloatingJoystick
// extend, written from their calls: Horizontal follows the drag within the background's radius and
// is 0 until the stick is dragged and again after release.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public RectTransform background;
    [SerializeField] private float deadZone = 0;
    private RectTransform baseRect;
    private Vector2 input = Vector2.zero;

    public float Horizontal => input.x;

    protected virtual void Start()
    {
        baseRect = (RectTransform)transform;
    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        Vector2 radius = background.sizeDelta / 2;
        input = (eventData.position - background.screenCenter) / radius;
        HandleInput(input.magnitude, input.normalized, radius, null);
    }
    protected virtual void HandleInput(float magnitude, Vector2 normalised, Vector2 radius, Camera cam)
    {
        if (magnitude <= deadZone) input = Vector2.zero;
        else if (magnitude > 1) input = normalised;
    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
    }
    protected Vector2 ScreenPointToAnchoredPosition(Vector2 screenPosition)
    {
        return screenPosition - baseRect.screenCenter;
    }
}
