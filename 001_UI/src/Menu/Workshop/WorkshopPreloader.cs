using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Client;
using UI.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Pellaren;
using Pellaren.Workshop;
using World;

namespace Menu.Workshop
{
    /// <summary>
    /// Workshop Preloader shows up for every level that is going to use workshop objects
    /// </summary>
    public class WorkshopPreloader : MonoBehaviour
    {
        /// <summary>
        /// Text is cleared in Start and then set to "done / total" on each frame while dependencies
        /// are still pending.
        /// </summary>
        [SerializeField] private Text _label; // label for progress

        /// <summary>
        /// Stays null until OnChildren runs, and Start waits on that. If OnChildren never runs,
        /// Start never leaves its wait loop.
        /// </summary>
        private List<WorkshopLevelObject> _children;
        
        /// <summary>
        /// At most one finished child is removed per frame, because removing an item during foreach
        /// is not allowed. The break avoids that. With 3 children ready at once, it takes 3 frames.
        /// </summary>
        private IEnumerator Start()
        {
            // hide label
            _label.text = "";
            
            // gather information about every object dependency that the level has
            ResolveDependencies(LevelLoader.CurrentParameters.WorkshopId);

            // wait until we have all the children
            while (_children == null) yield return null;
            
            // get constant of the integer value for progress display
            var max = _children.Count;

            // there are level children
            if (max > 0)
            {
                // while there are children left we loop infinitely, until this condition is true..
                while (_children.Count > 0)
                {
                    // update progress
                    _label.text = (max - _children.Count) + " / " + max;

                    // loop through children..
                    foreach (var c in _children)
                    {
                        // check if WorkshopObject is completed
                        if(c.Pending) continue; // it's not

                        // make sure it is loaded
                        var _ = c.Loaded;

                        // remove it from child collection
                        _children.Remove(c);
                        
                        // make sure to break current loop, because collection has changed
                        break;
                    }
                    
                    // throttle..
                    yield return null;
                }
                
                // update progress (100%, or nearly)
                _label.text = (max - _children.Count) + " / " + max;
            }

            // finally - load the specific map
            SceneManager.LoadSceneAsync("LevelLoader");
        }

        /// <summary>
        /// Asynchronously finds and collects WorkshopLevelObjects into _children collection 
        /// </summary>
        private void ResolveDependencies(ulong publishedFileId)
        {
            // find the parent workshop object
            var w = Vendors.Workshop.WorkshopObjects.FirstOrDefault(o => o.Id == publishedFileId);

            // verify
            if (w != null)
            {
                // get children dependencies
                w.GetChildren(OnChildren);
            }
            else
            {
                // don't wait for children, because this level is not using any workshop items
                _children = new List<WorkshopLevelObject>();
            }
        }

        /// <summary>
        /// Called at the end of of ResolveDependencies method
        /// </summary>
        /// <param name="children">Dependencies ids</param>
        private void OnChildren(ulong[] children)
        {
            // the level has no dependencies
            if (children == null)
            {
                // create workshop objects collection
                _children = new List<WorkshopLevelObject>();
                // An empty list, not null, lets Start skip straight to loading the scene.
                return;
            }
            
            // populate workshop objects collection
            _children = new List<WorkshopLevelObject>(children.Length);
            
            // loop through every dependency id
            foreach (var childId in children)
            {
                // find object with such published field id
                var o = Vendors.Workshop.WorkshopObjects.FirstOrDefault(x => x.Id == childId);
                
                // verify
                if(o == null) continue;
                
                // skip if already installed
                if(o.Installed) continue;
                
                // subscribe to a workshop object
                o.Subscribe(null);
                
                // create reference game object
                var l = new GameObject("ws-" + childId);
                
                // add level object controller
                l.AddComponent<LevelObjectController>();
                
                // add workshop level object to a gameObject
                var w = l.AddComponent<WorkshopLevelObject>();
                
                // set published file field
                w.PublishedFieldId = childId;
                
                // disable reference game object
                l.SetActive(false);
                
                // add workshop level object to a collection 
                _children.Add(w);
            }
        }
    }
}
