using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Script that instantiates, positions and changes the numbers used on the score screen depending on an input
/// </summary>
public class ScoreNumbers : MonoBehaviour
{
    private RectTransform numberParent;
    private Image[] digitImages;
    private int randomnumber;
    private Color transparent = new Color(0, 0, 0, 0);
    private static Sprite[] numbers;
    [SerializeField]
    private bool _zeroIsInfinite;
    [SerializeField]
    private Image _infiniteImage;

    /// <summary>
    /// initializes the variables
    /// </summary>
    void Start () {
        loadDigits();
    }

    private void loadDigits()
    {
        // Only the first RectTransform named "Counter" under this object is used; if none exists,
        // numberParent is null and the next line throws.
        numberParent = GetComponentsInChildren<RectTransform>().FirstOrDefault(x => x.name == "Counter");
        digitImages = numberParent.GetComponentsInChildren<Image>();
    }

    private static void loadNumbers()
    {
        // The sprite table is static, so it loads once and every ScoreNumbers instance shares it.
        numbers = new Sprite[10];
        for (int i = 0; i < 10; i++)
        {
            numbers[i] = Resources.Load<Sprite>("uiNumbers/2DSprite/number_" + i);
        }
    }

    /// <summary>
    /// Updates the sprites on the number to the number of the input
    /// </summary>
    /// <param name="value">The input number</param>
    public void setvalue(int value)
    {
        // setvalue can run before Start, as ScoreScreenColumnController.set does straight after
        // instantiation, so the digits are looked up on demand here.
        if (numberParent == null)
        {
            loadDigits();
        }

        // Only three digits are shown, so values outside 0..999 are ignored and the previous
        // display stays unchanged.
        if (value < 0 || value >= 1000)
        {
            return;
        }

        if (numbers == null)
        {
            loadNumbers();
        }
        

        if (_infiniteImage != null)
        {
            // With _zeroIsInfinite set, a value of zero hides every digit and shows the infinite
            // image instead; any other value shows the ones digit again.
            if (value == 0 && _zeroIsInfinite)
            {
                for (int i = 0; i < digitImages.Length; i++)
                {
                    hideImage(digitImages[i], true);
                }

                hideImage(_infiniteImage, false);
            }
            else
            {
                hideImage(_infiniteImage, true);
                hideImage(digitImages[2], false);
            }
        }

        //show value on ui
        int hundreds = value / 100;
        // Splits the value into three digits, for example 407 gives 4, 0 and 7.
        int tens = (value - hundreds * 100) / 10;
        int ones = (value - hundreds * 100 - tens * 10) % 10;

        if (!numberInRange(hundreds, 0, 10)
            || !numberInRange(tens, 0, 10)
            || !numberInRange(ones, 0, 10))
        {
            Debug.LogError("incorrect calculation in scorenumber, values are: " + hundreds + ", " + tens + ", " + ones); 
        }
        else if (digitImages.Length < 3)
        {
            Debug.LogError(gameObject.name + " misses a digit or two!");
        }


        // These assignments also run after an error was logged above, so fewer than three child
        // images throws here.
        digitImages[0].sprite = numbers[hundreds];
        digitImages[1].sprite = numbers[tens];
        digitImages[2].sprite = numbers[ones];

        // Leading zeros are hidden, so 7 shows as one digit and 40 as two. The ones digit is
        // always left visible.
        if (hundreds == 0)
        {
            hideImage(digitImages[0], true);

            if (tens == 0)
            {
                hideImage(digitImages[1], true);
            }
            else
            {
                hideImage(digitImages[1], false);
            }
        }
        else
        {
            hideImage(digitImages[0], false);
            hideImage(digitImages[1], false);
        }
    }

    private void hideImage(Image img_, bool hide_)
    {
        // Hiding only sets alpha to zero and keeps the object active; showing resets the tint to
        // white.
        img_.color = hide_ ? transparent : Color.white;
    }

    /// <summary>
    /// returns true if lower is smaller or equal than value and value is smaller than upper
    /// </summary>
    /// <param name="value_"></param>
    /// <param name="lower_"></param>
    /// <param name="upper_"></param>
    /// <returns></returns>
    private bool numberInRange(int value_, int lower_, int upper_)
    {
        return lower_ <= value_ && value_ < upper_;
    }
}
