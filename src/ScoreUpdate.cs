/*
 * Each GUI pass writes the record's score, or otherwise its level, into this object's Text,
 * truncated to an integer and grouped by thousands.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreUpdate : MonoBehaviour {

    public RecordType type;

    private Text text;
    public Record record;

    public ScoreUpdate(){
    }

	// Use this for initialization
    private void Start () {
        text = GetComponent<Text>();
	}
	
    private void OnGUI () {

        if (type == RecordType.SCORE)
        {
            // The cast truncates before formatting, so a score of 12345.7 displays as 12,345 with
            // comma-grouping cultures.
            text.text = ((int)record.score).ToString("#,0");
        }
        else
        {
            text.text = ((int)record.level).ToString("#,0");
        }
	}
}
