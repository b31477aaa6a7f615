/*
 * Creates a GameManager from the prefab only when no object tagged GameManager exists, so a scene
 * started on its own still gets one.
 */
using UnityEngine;

public class GameManagerSpawningScricpt : MonoBehaviour
{
    public GameObject game_manager;

    void Start()
    {
        if (GameObject.FindGameObjectsWithTag("GameManager").Length == 0)
            Instantiate(game_manager, transform.position, transform.rotation);

    }
}
