// Stand-in for the game's online high-score server client. The server is not rebuilt: this keeps the
// submitted scores itself, in memory for the run, and answers as the server would (ranks, best first).
using System.Collections.Generic;
using System.Linq;

public class HighScore
{
	public class Entry
	{
		public int rank;
		public string userName;
		public int value;
	}

	public static HighScore instance = new HighScore();

	public List<Entry> highScores = new List<Entry>();
	public bool isSubmitted;
	public bool isLoaded;

	// every player's best score, in the order they were first submitted
	protected List<Entry> submitted = new List<Entry>();

	// board: the server's score table; there is one table here
	public void Submit(string userName, int score, int board)
	{
		Entry entry = submitted.Find(e => e.userName == userName);
		if (entry == null)
		{
			entry = new Entry { userName = userName, value = score };
			submitted.Add(entry);
		}
		else if (score > entry.value)
		{
			entry.value = score;
		}
		isSubmitted = true;
	}

	// up to 10 entries from firstRank (1 = the best score)
	public void Retrieve(int firstRank)
	{
		// best first; equal scores keep the order they were submitted in
		List<Entry> ranking = submitted.OrderByDescending(e => e.value).ToList();

		highScores = new List<Entry>();
		for (int rank = firstRank; rank < firstRank + 10 && rank <= ranking.Count; rank++)
		{
			Entry entry = ranking[rank - 1];
			highScores.Add(new Entry { rank = rank, userName = entry.userName, value = entry.value });
		}
		isLoaded = true;
	}
}
