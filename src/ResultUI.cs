/*
 * Shows the end-of-game panel with win or fail text and offers reload or menu buttons. Fail also
 * stops enemy spawning, and the panel starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultUI : MonoBehaviour
{
    private static ResultUI instance;
    public Text result;
    public GameObject resultUI;

    public static ResultUI Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Instance is set in Start, so callers must not use it before this object's Start has run.
        Instance = this;
        resultUI.SetActive(false);
    }
    

    public void Win()
    {
        resultUI.SetActive(true);
        result.text = "胜  利";
    }

    public void Fail()
    {
        resultUI.SetActive(true);
        result.text = "失  败";
        // Halts the spawning coroutine so a win cannot be reported after a loss.
        EnemyManager.Instance.Stop();
    }

   public void Retry()
    {
        SceneManager.LoadScene(1);
    }

    public void Menu()
    {
        SceneManager.LoadScene(0);
    }
}
