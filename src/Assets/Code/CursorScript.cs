/*
 * Hides the system cursor every frame and draws a 64 by 64 texture centred on the mouse in each
 * GUI pass; the first instance is kept across scene loads and any later copy destroys itself.
 */
using UnityEngine;

public class CursorScript : MonoBehaviour
{
	public static CursorScript Instance;
	[SerializeField]
	private Texture2D cursorTexture;
	private float cursorX = 64;
	private float cursorY = 64;
	private void Awake()
	{
		if(Instance == null){
			Instance = this;
			DontDestroyOnLoad(this);
		} else if(Instance != this)
		{
			Destroy(gameObject);
		}
	}
	private void Start()
	{
	}
	private void Update()
	{
		Cursor.visible = false;
	}
	public void changeCursor(Texture2D newCursor){
		cursorTexture = newCursor;
	}
	private void OnGUI()
	{
		GUI.DrawTexture(new Rect(Event.current.mousePosition.x - cursorX/2,Event.current.mousePosition.y - cursorY/2 ,cursorX,cursorY), cursorTexture);
	}
}
