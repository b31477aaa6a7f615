/*
 * Gives a card a random count, shape and color and builds its visuals. ShuffleCard picks the three
 * values, clones the layout prefab for that count, parents it under the card, and paints every
 * child sprite with the chosen shape sprite and color. Only the card tagged Player shuffles itself
 * on Start. GameManager later compares these values between the player card and the card it lands
 * on.
 */
using UnityEngine;

public class CardScript : MonoBehaviour
{
    public int color_num;
    public int shape_num;
    public int number_of_shapes;

    public GameObject one_shape_card;
    public GameObject two_shape_card;
    public GameObject three_shape_card;
    public GameObject four_shape_card;


    Vector3 player_start_pos;
    GameObject current_shapes;

    public enum COLOR
    { YELLOW, RED, GREEN, PINK }
    public enum SHAPE
    { CIRCLE, SQUARE, STAR, TRIANGLE }

    public Sprite[] shapes;
    public Color[] colors;
    private void Start()
    {
        // setting up only the player card.
        if (gameObject.tag != "Player")
            return;


        // Forces every configured color to be fully opaque, so alpha values set in the inspector
        // cannot fade the shapes.
        for (int i = 0; i < colors.Length; i++)
            colors[i].a = 1f;

        // setting up the player.
        ShuffleCard();
    }
    public int RandomNumber(string type)
    {
        int rand_num = -1;

        switch (type)
        {
            case "NUMBER":
                // The upper bound is exclusive, so the count is 1 to 4. An unknown type string
                // returns -1.
                rand_num = Random.Range(1, 5);
                break;
            case "COLOR":
                // Gives indexes 0 to 3 for the four enum values, so shapes and colors must each
                // hold at least four entries.
                rand_num = Random.Range(0, System.Enum.GetValues(typeof(COLOR)).Length);
                break;
            case "SHAPE":
                rand_num = Random.Range(0, System.Enum.GetValues(typeof(SHAPE)).Length);
                break;
        }
        return rand_num;
    }
    GameObject GetCardType()
    {
        switch (number_of_shapes)
        {
            case 1:
                return one_shape_card;
            case 2:
                return two_shape_card;
            case 3:
                return three_shape_card;
            // A count of 4, or any other value, uses the four-shape layout.
            default:
                return four_shape_card;
        }
    }
    public void ShuffleCard()
    {
        number_of_shapes = RandomNumber("NUMBER");
        shape_num = RandomNumber("SHAPE");
        color_num = RandomNumber("COLOR");

        Transform t = GetCardType().transform;
        // The clone starts at the layout prefab's own position and rotation, not at the card's.
        GameObject card = Instantiate(t.gameObject, t.position, t.rotation);

        card.transform.parent = gameObject.transform;        // place this new item underneath its parent

        foreach (Transform child_T in card.transform)
        {
            GameObject child = child_T.gameObject;
            SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
            sr.sprite = shapes[shape_num];
            sr.color = colors[color_num];

        }
    }
}
