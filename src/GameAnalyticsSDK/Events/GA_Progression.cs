/*
 * Offers GameAnalytics progression events in six overloads, which differ in how many levels (one
 * to three) are given and whether a score is included. Every overload forwards to CreateEvent,
 * passing null for unused levels and for a missing score. CreateEvent then picks one of two
 * GA_Wrapper calls depending on whether a score is present. Status, levels and custom fields go
 * through unchanged.
 */
using System.Collections.Generic;
using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// Holds no state; each call produces exactly one wrapper call.
    /// </summary>
    public static class GA_Progression
    {
        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, IDictionary<string, object> fields)
        {
            // Levels 02 and 03 are null and there is no score, so this reaches
            // AddProgressionEvent. Example: (status, "World1", fields) becomes (status, "World1",
            // null, null, fields).
            CreateEvent(progressionStatus, progression01, null, null, null, fields);
        }

        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="progression02">Progression 02.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, IDictionary<string, object> fields)
        {
            // Only level 03 is left null. Passing null as the third argument still picks this
            // overload, because null cannot convert to the int of the score overload.
            CreateEvent(progressionStatus, progression01, progression02, null, null, fields);
        }

        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="progression02">Progression 02.</param>
        /// <param name="progression03">Progression 03.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields)
        {
            // All three levels are given and the score stays null, so the plain wrapper call is
            // used.
            CreateEvent(progressionStatus, progression01, progression02, progression03, null, fields);
        }

        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score, IDictionary<string, object> fields)
        {
            // The int is wrapped into int? here. A score of 0 still counts as present, because
            // HasValue is true, so it goes to AddProgressionEventWithScore.
            CreateEvent(progressionStatus, progression01, null, null, score, fields);
        }

        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="progression02">Progression 02.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score, IDictionary<string, object> fields)
        {
            // Levels 01 and 02 plus a score; level 03 is null.
            CreateEvent(progressionStatus, progression01, progression02, null, score, fields);
        }

        /// <summary>
        /// Create a new progression event. (Overload method)
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="progression02">Progression 02.</param>
        /// <param name="progression03">Progression 03.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields)
        {
            // The only overload that supplies every argument of CreateEvent directly.
            CreateEvent(progressionStatus, progression01, progression02, progression03, score, fields);
        }

        /// <summary>
        /// Create a new progression event.
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression 01.</param>
        /// <param name="progression02">Progression 02.</param>
        /// <param name="progression03">Progression 03.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int? score, IDictionary<string, object> fields)
        {
            // Whether the nullable score has a value decides the path, not the value itself: null
            // means no score was given, and 0 means a real score of zero.
            if (score.HasValue)
            {
                // score.Value is read only in this branch, after HasValue has confirmed that a
                // value exists.
                GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03, score.Value, fields);
            }
            else
            {
                // Null levels from the shorter overloads are forwarded unchanged.
                GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03, fields);
            }
        }
    }
}
