// Stand-in for the maker's EduUtils library, namespaces EduUtils.Interface (the games' base class
// and the score helper), EduUtils.Interface.Navigation (scene loading on the next frame) and
// EduUtils.Interface.VirtualRevista (the page-turning magazine viewer, without its pages' art).
using System.Collections.Generic;
using EduUtils.Interface.Navigation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace EduUtils.Interface
{
    /// <summary>A game's base: counts its questions and answers; die() ends it and shows the Outro.</summary>
    public abstract class StarsMainGameScript<T> : MonoBehaviour
    {
        public bool gameIsDead;
        int questions, goodAnswers, badAnswers;
        readonly HashSet<T> badAnswersOfQuestion = new HashSet<T>();

        public void RegisterQuestion()
        {
            questions++;
            badAnswersOfQuestion.Clear();
        }

        public void RegisterAnswer(T answer, bool good)
        {
            if (good) goodAnswers++;
            else badAnswers++;
        }

        /// <summary>True the first time this bad answer is given for the current question.</summary>
        public bool IsUniqueBadAnswer(T answer) => badAnswersOfQuestion.Add(answer);

        public void die()
        {
            if (gameIsDead) return;
            gameIsDead = true;
            StarsScoreHelper.SetLastGame(questions, goodAnswers, badAnswers);
            Navigator.getInstance().LoadLevel("Outro");
        }
    }

    public interface IStarsScoreGeter
    {
        int GetScore(int goodAnswers, int badAnswers);
    }

    /// <summary>The percentage of good answers among all answers.</summary>
    public class DefaultStarsScoreGeter : IStarsScoreGeter
    {
        public int GetScore(int goodAnswers, int badAnswers)
            => goodAnswers + badAnswers == 0 ? 0 : 100 * goodAnswers / (goodAnswers + badAnswers);
    }

    public static class StarsScoreHelper
    {
        public static IStarsScoreGeter iGeter = new DefaultStarsScoreGeter();
        public static int lastQuestions, lastGoodAnswers, lastBadAnswers;

        internal static void SetLastGame(int questions, int goodAnswers, int badAnswers)
        {
            lastQuestions = questions;
            lastGoodAnswers = goodAnswers;
            lastBadAnswers = badAnswers;
        }

        /// <summary>The last game's score, as iGeter counts it.</summary>
        public static int GetScore() => iGeter.GetScore(lastGoodAnswers, lastBadAnswers);
    }
}

namespace EduUtils.Interface.Navigation
{
    /// <summary>Loads a scene on the next frame; isLoading is true until then. Each call starts a
    /// load of its own.</summary>
    public class Navigator : MonoBehaviour
    {
        static Navigator instance;
        public bool isLoading;
        public string previouseScene;
        readonly Queue<string> nextScenes = new Queue<string>();
        int requestFrame;

        public static Navigator getInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("Navigator");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Navigator>();
            }
            return instance;
        }

        public void LoadLevel(string sceneName)
        {
            previouseScene = SceneManager.GetActiveScene().name;
            nextScenes.Enqueue(sceneName);
            requestFrame = Time.frameCount;
            isLoading = true;
        }

        void Update()
        {
            if (!isLoading || Time.frameCount <= requestFrame) return;
            isLoading = false;
            while (nextScenes.Count > 0) SceneManager.LoadScene(nextScenes.Dequeue());
        }
    }
}

namespace EduUtils.Interface.VirtualRevista
{
    /// <summary>The magazine viewer: the page shown and the call that turns to a page.</summary>
    public class VirtualRevista : MonoBehaviour
    {
        public int currentPage;
        public event UnityAction<int> PageChanged;

        public void GoToPage(int page)
        {
            currentPage = page;
            PageChanged?.Invoke(page);
        }
    }
}
