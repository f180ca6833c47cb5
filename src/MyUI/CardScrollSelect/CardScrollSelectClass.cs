/*
 * At Start, lays out one Image card per sprite in _sprites along _scrollDirection. It destroys
 * existing children, adds a CardHolder that fills this rect, and gives each card a 0.2-wide anchor
 * band whose centre runs from 0.1 to 0.9.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyUI.CardScrollSelect
{
    public class CardScrollSelectClass : MonoBehaviour
    {
        [SerializeField] Direction _scrollDirection;
        [SerializeField] Sprite[] _sprites;

        Image[] _cards;


        // Start is called before the first frame update
        void Start()
        {
            generateCards();
        }

        public void setOptions(Sprite[] sprites_)
        {

        }
        private void generateCards()
        {
            // With no sprites, nothing is rebuilt and the existing children stay.
            if (_sprites == null || _sprites.Length == 0)
                return;
            //first reset all children:
            for (int i = 0; i < transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount does not change
                // while this loop runs.
                Destroy(transform.GetChild(i).gameObject);
            }

            GameObject cardholder = new GameObject("CardHolder");
            cardholder.transform.SetParent(this.transform, false);
            RectTransform cardRT = cardholder.AddComponent<RectTransform>();
            cardRT.anchorMin = Vector2.zero;
            cardRT.anchorMax = Vector2.one;
            cardRT.offsetMin = Vector2.zero;
            cardRT.offsetMax = Vector2.zero;



            _cards = new Image[_sprites.Length];

            // Example: 5 sprites give 0.8/4 = 0.2, so the centres are 0.1, 0.3, 0.5, 0.7 and 0.9
            // and the bands just touch. With more sprites the bands overlap, and a single sprite
            // sits at 0.1.
            float productPerUnit = _sprites.Length > 1 ? 0.8f / (_sprites.Length - 1) : 0f;
            print("product: " + productPerUnit);
            for (int i = 0; i < _sprites.Length; i++)
            {
                //two things need to happen here:
                //1. object is to be constructed
                GameObject go = new GameObject("card " + (i + 1));
                RectTransform goRT = go.AddComponent<RectTransform>();
                goRT.transform.SetParent(cardRT, false);

                float posInScaling = productPerUnit * i + 0.1f;
                
                print("pos: " + posInScaling);
                float HighEdgeOfCard = posInScaling + 0.1f;
                float lowEdgeOfCard = posInScaling - 0.1f;
                // Vertical cards span the full width and stack from the bottom, since anchor y of
                // 0 is the bottom edge; otherwise they run left to right at full height.
                if (_scrollDirection == Direction.VERTICALLY)
                {
                    goRT.anchorMin = new Vector2(0, lowEdgeOfCard);
                    goRT.anchorMax = new Vector2(1, HighEdgeOfCard);
                }
                else
                {
                    goRT.anchorMin = new Vector2(lowEdgeOfCard,0);
                    goRT.anchorMax = new Vector2(HighEdgeOfCard, 1);
                }
                goRT.offsetMin = Vector2.zero;
                goRT.offsetMax = Vector2.zero;

                Image image = go.AddComponent<Image>();
                image.sprite = _sprites[i];
                // The sprite keeps its proportions inside its band.
                image.preserveAspect = true;
                _cards[i] = image;
                //2. it must be given the correct properties: 
            }
        }
    }

}
