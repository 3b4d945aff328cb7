using UnityEngine;
using UnityEngine.UI;

public class CursorOption : MonoBehaviour
{
    public Texture2D cursorTexture;
    CursorScript cursorScript;

    // Start is called before the first frame update
    void Start()
    {
        // A scene object named "Cursor" with a CursorScript must exist at Start. setCursor before
        // Start would hit null.
        cursorScript = GameObject.Find("Cursor").GetComponent<CursorScript>();
    }

    public void setCursor()
    {
        cursorScript.changeCursor(cursorTexture);
    }
}
