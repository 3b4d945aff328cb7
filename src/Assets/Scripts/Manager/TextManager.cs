/*
 * Shows a list of sentences in a text box one letter at a time. The caller passes sentences to
 * setSentences and then calls startText. Update then types each sentence out at letterSpeed. A
 * letterIndex of -1 marks a finished sentence, which stays on screen until Fire1 advances to the
 * next one. The box is hidden while LevelInfo reports the game paused or once all sentences are
 * done.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextManager : MonoBehaviour
{
    public static TextManager Instance;
    [SerializeField] public float newTextTime;
    [SerializeField] public float letterSpeed;

    public GameObject textBox;
    private Text text;
    private string[] sentences;
    private int currIndex;
    private int letterIndex;
    public bool texting;
    private float nextLetterTime;
    void Awake() {
        if (Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy(gameObject);
        }
    }
    void Start() {
        text = textBox.transform.Find("Text").GetComponent<Text>();
    }
    public void setSentences(string[] s) {
        sentences = s;
    }
    public void startText() {
        letterIndex = 0;
        currIndex = 0;
        text.text = "";
        texting = true;
        textBox.SetActive(true);
    }
    /// <summary>
    /// The first Fire1 press during typing completes the sentence at once. A press once it is
    /// complete clears the text and moves to the next sentence. When currIndex reaches
    /// sentences.Length, texting turns off.
    /// </summary>
    void Update() {
        if (LevelInfo.Instance.getPaused()) {
            textBox.SetActive(false);
            return;
        } else {
            textBox.SetActive(true);
        }
        if (!texting) {
            textBox.SetActive(false);
            return;
        }
        if (Time.time > nextLetterTime && texting) {
            if (letterIndex == sentences[currIndex].Length) {
                letterIndex = -1;
                nextLetterTime = Time.time + newTextTime;
            } else if (letterIndex != -1) {
                nextLetterTime = Time.time + 1/letterSpeed;
                text.text += sentences[currIndex][letterIndex];
                letterIndex++;
            }
            if (currIndex == sentences.Length) {
                texting = false;
            }
        }
        if (Input.GetButtonDown("Fire1")) {
            if (letterIndex == -1) {
                currIndex++;
                letterIndex = 0;
                text.text = "";
                nextLetterTime = 0;
            } else {
                text.text = sentences[currIndex];
                letterIndex = sentences[currIndex].Length;
            }
            if (currIndex == sentences.Length) {
                texting = false;   
            }
        }
    }
}
