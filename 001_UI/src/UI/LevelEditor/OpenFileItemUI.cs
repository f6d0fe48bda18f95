/*
 * A row in a file-open list that shows a file name and passes that name to ItemClicked when
 * clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.LevelEditor
{
    public class OpenFileItemUI : MonoBehaviour, IPointerClickHandler
    {
        public System.Action<string> ItemClicked;

        [SerializeField] private Text _fileNameText;

        public string FileName
        {
            get { return _fileNameText.text; }
            set { _fileNameText.text = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // With no subscriber, the click is ignored.
            if (ItemClicked != null)
            {
                ItemClicked(FileName);
            }
        }

    }
}
