using EduUtils.Interface;

/// <summary>
/// Turns a game's answers into one of the Outro's scores: 100 with no bad answer, 75 when at least
/// three quarters of the answers were good, 50 for at least half, else 0.
/// </summary>
public class FiseScoreGetter : IStarsScoreGeter
{
    public int GetScore(int goodAnswers, int badAnswers)
    {
        int answers = goodAnswers + badAnswers;

        if (badAnswers == 0)
            return 100;
        if (goodAnswers * 4 >= answers * 3)
            return 75;
        if (goodAnswers * 2 >= answers)
            return 50;
        return 0;
    }
}
