/// <summary>
/// Tells a ScoreUpdate which record value, score or level, to use.
/// </summary>
public enum RecordType
{
	SCORE,
	LEVEL
}
