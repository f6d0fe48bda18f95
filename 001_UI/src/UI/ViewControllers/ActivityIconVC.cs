/*
 * Shows a pooled activity icon pinned over a level object on screen, waits in level time until ten
 * seconds before the given time runs out, then blinks it, fades it and returns it to the pool.
 */
using System.Collections;
using Client;
using Hull.Unity.Animation;
using Hull.Unity.Pooling;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ViewControllers {
    public class ActivityIconVC : MonoBehaviour {
#pragma warning disable 0649
        [SerializeField]
        private Image _image;
#pragma warning restore 0649

        private Transform _target;
        private bool _active;

        private void OnDisable() {
            _active = false;
        }

        public IEnumerator Activate(float time, Sprite sprite, Transform levelObject) {
            _image.color = Color.white;
            _image.sprite = sprite;
            _active = true;
            _target = levelObject;
            transform.SetParent(Client.Game.GameCanvasVC.ProductionsLayer, false);
            transform.position = CameraVC.Main.WorldToScreenPoint(_target.position);

            // Example: time 30 at level time 100 gives a target of 120, so the wait ends at 120
            // and ten 1-second blinks fill the last ten seconds; a time under 10 starts blinking
            // at once.
            time += Client.Game.Model.GeneralModel.LevelTime - 10;
            while(time > Client.Game.Model.GeneralModel.LevelTime) {
                yield return null;
            }

            for(var i = 0; i < 10; i++) {
                yield return new Tweener(0.5f, t => _image.color = Color.Lerp(Color.white, Color.clear, t));
                yield return new Tweener(0.5f, t => _image.color = Color.Lerp(Color.clear, Color.white, t));
            }
            yield return new Tweener(0.5f, t => _image.color = Color.Lerp(Color.white, Color.clear, t));
            Pool.Destroy(this);
        }

        /// <summary>
        /// Re-projects the target each frame so the icon follows it as the camera or object moves;
        /// OnDisable stops this.
        /// </summary>
        private void Update() {
            if(_active) {
                transform.position = CameraVC.Main.WorldToScreenPoint(_target.position);
            }
        }
    }
}
