/*
 * Lets the player drag their card with the mouse and reports to GameManager which card it lands
 * on. Mouse down records the distance from the camera and shows the picked sprite. Update then
 * moves the rigidbody along the mouse ray at that distance, flattened to z = 0. Collisions
 * remember the first card touched. Once the mouse is released while the card is still touching
 * another, Update passes that card to GameManager every frame, and GameManager's finished flag
 * lets only the first report count.
 */
using UnityEngine;
using static CardScript;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static GameManager;

public class DraggingScript : MonoBehaviour
{
    bool dragging = false;
    float distance;

    Rigidbody rb;
    public Color basic_color;
    public Color not_picked_NUMBER;
    public Color not_picked_SHAPE;
    public Color not_picked_COLOR;
    public Color picked_NUMBER;
    public Color picked_SHAPE;
    public Color picked_COLOR;
    public GameObject not_picked_sprite;
    public GameObject picked_sprite;
    GameManager gm;
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        GameObject[] lst = GameObject.FindGameObjectsWithTag("GameManager");
        if (lst.Length != 0)
        {
            gm = lst[0].GetComponent<GameManager>();
            // The card is tinted by the current rule only in endless mode. In regular mode it
            // keeps its prefab colors.
            if (gm.endless_version)
                ChangeCardColor(gm.mode);
        }
    }
    private void Update()
    {
        if (dragging)
        {
            Vector3 pos = Input.mousePosition;
            Ray rayOrigin = Camera.main.ScreenPointToRay(pos);
            // The distance was taken on mouse down, so the point stays at the card's depth before
            // z is flattened.
            Vector3 p = rayOrigin.GetPoint(distance);
            Vector3 newPosition = new Vector3(p.x, p.y, 0);
            rb.MovePosition(newPosition);
        }
        else
        {
            if (touching)
            {
                // The card is reported only after release, so passing over a card while dragging
                // does not count.
                gm.ThisCardIsStackedWith(last_touched_card);
                win();
            }
        }
    }

    public void ChangeCardColor(MODE mode)
    {
        Color picked_c = basic_color;
        // Both colors start as basic_color, and each mode case replaces them with its own picked
        // and not picked pair.
        Color not_picked_c = basic_color;
        switch (mode)
        {
            case MODE.NUMBER:
                picked_c = picked_NUMBER;
                not_picked_c = not_picked_NUMBER;
                break;
            case MODE.COLOR:
                picked_c = picked_COLOR;
                not_picked_c = not_picked_COLOR;
                break;
            case MODE.SHAPE:
                picked_c = picked_SHAPE;
                not_picked_c = not_picked_SHAPE;
                break;
            default:
                picked_c = troll;
                not_picked_c = troll;
                break;
        }


        picked_sprite.GetComponent<SpriteRenderer>().color = picked_c;
        not_picked_sprite.GetComponent<SpriteRenderer>().color = not_picked_c;
    }
    public Color troll;


    private void win()
    {
    }
    CardScript last_touched_card;
    bool touching = false;
    void TouchCard(CardScript card)
    {
        // While touching, later contacts are ignored, so the first card touched is the one
        // reported.
        if (touching)
            return;
        touching = true;
        last_touched_card = card;
    }
    private void OnCollisionExit(Collision collision)
    {
        // Any contact that ends clears touching, even one with a non-card object.
        // last_touched_card keeps its value until the next touch.
        touching = false;
    }
    private void OnCollisionEnter(Collision collision)
    {
        CardScript card = collision.gameObject.GetComponent<CardScript>();
        if (card == null)
            return;
        TouchCard(card);
    }
    private void OnMouseEnter()
    {
    }
    private void OnMouseExit()
    {
    }


    private void OnMouseDown()
    {
        picked_sprite.SetActive(true);
        not_picked_sprite.SetActive(false);
        distance = Vector3.Distance(transform.position, Camera.main.transform.position);
        dragging = true;
    }
    private void OnMouseUp()
    {
        picked_sprite.SetActive(false);
        not_picked_sprite.SetActive(true);
        dragging = false;
    }
}
