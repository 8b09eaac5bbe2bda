/*
 * Editor helper for checking activity card text. It mirrors the Inspector labels onto two
 * TextMeshPro fields and, from a button, finds an activity whose header or body equals Term and
 * shows its images on the sibling ActivityCard. Start gathers the regular and static activities
 * into one list and caches the card, both of which FindWeekendCard relies on. With
 * ExecuteInEditMode this also runs in the editor. Search results and errors appear in the
 * read-only Message field.
 */
using System.Collections.Generic;
using Activities;
using Activities.Types;
using Data;
using I2.Loc;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace Debugs
{
    [ExecuteInEditMode]
    public class JapaneseDebug : MonoBehaviour
    {
        [FoldoutGroup("Developer Assets")] public ActivityStorage Storage;
        [FoldoutGroup("Developer Assets")] public TextMeshProUGUI Header;
        [FoldoutGroup("Developer Assets")] public TextMeshProUGUI Body;
        [Space] public string Term;
        [Space] public string HeaderLabel;
        [Space, TextArea] public string BodyLabel;
        [Space, ReadOnly, HideLabel, GUIColor(0.86f, 0.08f, 0.24f)]
        public string Message;

        private List<Activity> _activities;
        private ActivityCard _card;
        
        private void Start()
        {
            var activities = Storage.Activities;
            var staticActivities = Storage.StaticActivities;
            // Regular activities come first, so when a static one has the same header or body, the
            // regular one is found.
            _activities = new List<Activity>(activities);
            _activities.AddRange(staticActivities);
            _card = GetComponent<ActivityCard>();
        }

        private void OnValidate()
        {
            if (!string.IsNullOrEmpty(HeaderLabel))
            {
                Header.text = HeaderLabel;
            }
            else
            {
                Header.text = "";
            }
            
            if (!string.IsNullOrEmpty(BodyLabel))
            {
                Body.text = BodyLabel;
            }
            else
            {
                Body.text = "";
            }

            // Any Inspector edit clears the message from the last search.
            Message = "";
        }

        [Button(ButtonSizes.Large)]
        public void FindWeekendCard()
        {
            Message = "";
            
            if (!string.IsNullOrEmpty(Term))
            {
                Activity activity = null;
                
                // Takes the first activity whose Header or Body equals Term exactly; the string
                // comparison is ordinal and case-sensitive.
                foreach (var weekend in _activities)
                {
                    if (weekend.Header == Term)
                    {   
                        activity = weekend;
                        break;
                    }
                    else if (weekend.Body == Term)
                    {
                        activity = weekend;
                        break;
                    }
                }

                if (activity == null)
                {
                    Message = "Unable to find Activity with term: " + Term;
                }
                else
                {
                    _card.LoadCardImages(activity);
                    
                    LocalizationManager.GetTermTranslation(activity.Header);
                    LocalizationManager.GetTermTranslation(activity.Body);
                }
                
            }
            else
            {
                Message = "Term is empty";
            }
        }
    }
}
