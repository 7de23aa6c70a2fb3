/*
 * Keeps one Unity component that survives scene loads, wraps a GoogleAnalyticsV4 object and passes
 * screen, event and exception logging to it. Instance finds an existing tracker in the scene or
 * creates one on a new GameObject. Awake registers the first tracker, removes later duplicates,
 * then runs Setup. Setup finds a child GoogleAnalyticsV4 or builds one from a resource and starts
 * its session. The logging methods use GA directly, so Setup must have run before they are called.
 */
using UnityEngine;

namespace Analytics
{
	public class GATracker : MonoBehaviour
    {
		public const string UICategory = "UI";
        public const string Balance = "Balance";
        public const string InGameStoreCategory = "In-Game Store";
        public const string ItemsUsedCategory = "ItemsUsed";
                
        private static GATracker _instance;


        public static GATracker Instance
        {
            get { 
				if (_instance == null) {
                    // AddComponent below runs Awake at once, and Awake sets _instance and calls
                    // Setup before the assignment on the next line repeats it.
                    _instance = (GATracker)FindObjectOfType(typeof(GATracker));
                    if (_instance == null) {
                        GameObject g = new GameObject("[" + typeof(GATracker).Name + "]");
                        _instance = g.AddComponent<GATracker>();
                    }
                }
                return _instance;
            }
        }
        
        private void Awake()
        {
            if (_instance == null) 
            {
                _instance = this;
            } 
            else if (_instance != this) 
            {
                // Only this component is removed, not its GameObject.
                Destroy(this);
                return;
            }
            
            Setup();
        }        

        private void OnApplicationQuit()
        {
            if (GA != null) {
                GA.StopSession();
            }
        }
        
        private void Setup()
        {	
			if (GA == null) {
				 GA = gameObject.GetComponentInChildren<GoogleAnalyticsV4>();
			}
			if (GA == null) {
				GameObject go = (GameObject)Instantiate(Resources.Load("Core/GAv4"));
				go.transform.parent = transform;
				GA = go.GetComponent<GoogleAnalyticsV4>();
				// A session is started here only for a newly instantiated prefab; a
				// GoogleAnalyticsV4 found among the children is used as it is.
				GA.StartSession();
			}
            
			DontDestroyOnLoad(gameObject);
        }

        public GoogleAnalyticsV4 GA {
            get;
            private set;
        }

        public void LogScreen(string title) {
            GA.LogScreen(title);
        }
		
		public void LogException(string description, bool isFatal = false) {
			GA.LogException(description, isFatal);
		}
		
		public static void StopSession () {
			if (GATracker.Instance.GA != null) {
				GATracker.Instance.GA.StopSession();
			}
		}
		
		public void LogEvent(string category, string action, string label, long value = 0)		
		{
			GA.LogEvent(category, action, label, value);
		}
        	
	}
}
