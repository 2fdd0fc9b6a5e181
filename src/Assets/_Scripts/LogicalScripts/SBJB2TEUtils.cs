/*
 * Static helpers for a card game client, built around cards and hands, table layout, and
 * conversions between server or asset strings and the game's enums. Most methods stand alone. The
 * string permutation method is the exception: it sets two static fields that its recursive helper
 * reads, then clears them afterwards. The coin helpers read CoinNames, which is built once from
 * the coin enum's names, so they depend on that enum's names and order. The total and turn label
 * helpers read the current anchored positions of the card objects, so they follow whatever layout
 * PlaceCardsGO last set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public static class SBJB2TEUtils
{
    /// <summary>
    /// Enum.GetNames lists names ordered by underlying value, so CoinNames[(int)type] finds a
    /// type's name only while the coin values run 0, 1, 2 and so on without gaps.
    /// </summary>
    public static string[] CoinNames = System.Enum.GetNames(typeof(SBJB2TECoinType));

    //Last position were the user touched/clicked the screen
    public static Vector2 LastClickPosition;

    /// <summary>
    /// Used whilst doing the permutation of all the strings in the array
    /// </summary>
    private static bool[] vCombinationsIndexUsed;

    /// <summary>
    /// Contains all the index arrays of the permutation of the given strings
    /// </summary>
    private static List<List<int>> vCombinations;

    /// <summary>
    /// Gets all combinations formatted with '&' of the Array you pass
    /// </summary>
    public static string[] GetAllPossileStringCombinations(string[] _vStrings, bool _bRemoveIndividuals)
    {
        //Creates a temp array for the permutation algorithm to find all combinations
        int[] vTempArray = new int[_vStrings.Length];
        // One flag per input position. The recursion sets a flag while that position is in the
        // ordering being built, so no index appears twice in one result.
        vCombinationsIndexUsed = new bool[_vStrings.Length];
        // The index array is just 0..n-1. Orderings are built over indices and turned back into
        // strings afterwards, so equal strings in the input still count as separate positions.
        for (int i = 0; i < vTempArray.Length; i++)
        {
            vTempArray[i] = i;
        }

        vCombinations = new List<List<int>>();
        List<int> _vCurrentComb = new List<int>();

        // Fills vCombinations with every ordering of all n indices, n! lists in total; three
        // strings give six lists.
        GetCombination(vTempArray, 0, _vCurrentComb);

        //Return the array of String from the index-array of the combinations
        List<string> vReturn = new List<string>();
        foreach (List<int> com in vCombinations)
        {
            string sCombinationString = string.Empty;
            foreach (int iCombinationIndex in com)
            {
                // Each name gets a leading '&', so for indices [1,0] over ["a","b"] the string is
                // "&b&a" before its first character is cut.
                sCombinationString += "&" + _vStrings[iCombinationIndex];
            }
            // Drops the '&' added before the first name, leaving "b&a" in the example above.
            sCombinationString = sCombinationString.Remove(0, 1);
            vReturn.Add(sCombinationString);
        }

        // Both fields are static and only used during this call; setting them to null frees the
        // lists until the next call sets them again.
        vCombinationsIndexUsed = null;
        vCombinations = null;

        return vReturn.ToArray();
    }

    /// <summary>
    /// Gets all combinations of the Array you pass
    /// </summary>
    private static void GetCombination(int[] _vArray, int _iIndex, List<int> _vCurrentComb)
    {
        // _iIndex counts how many indices are already placed; once it reaches the array length the
        // current ordering is complete.
        if (_iIndex >= _vArray.Length)
        {
            // A copy is stored because _vCurrentComb is one list that every level of the recursion
            // adds to and trims.
            vCombinations.Add(new List<int>(_vCurrentComb));
        }
        else
        {
            // Tries every still-unused position at this depth; for two elements the first pass
            // yields [0,1] and the second yields [1,0].
            for (int i = 0; i < _vArray.Length; i++)
            {
                if (!vCombinationsIndexUsed[i])
                {
                    vCombinationsIndexUsed[i] = true;
                    // Add, recurse, then undo: the RemoveAt and the flag reset restore both shared
                    // structures, so the next loop iteration starts from the same state.
                    _vCurrentComb.Add(_vArray[i]);
                    GetCombination(_vArray, _iIndex + 1, _vCurrentComb);
                    _vCurrentComb.RemoveAt(_vCurrentComb.Count - 1);
                    vCombinationsIndexUsed[i] = false;
                }
            }
        }
    }

    #region ALPHABET
    /// <summary>
    /// An 8 by 6 grid with every cell set; the first index is the row and the second the column.
    /// </summary>
    public static bool[,] ALL_ON = new bool[8, 6] {   { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    , { true , true , true , true , true , true   }
                                                    };

    /// <summary>
    /// A new bool array starts with every element false, so this is the all-clear 8 by 6 grid.
    /// </summary>
    public static bool[,] ALL_OFF = new bool[8, 6];

    /// <summary>
    /// Each grid in this region is an 8 row by 6 column pattern. The arrays are shared static
    /// instances, so a write to any cell is seen by every later reader.
    /// </summary>
    public static bool[,] NINE = new bool[8, 6] { { false , true , true , true , true , false    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { false , true , true , true , true , true     }
                                                , { false , false , false , false , true , true  }
                                                , { true , true , false , false , true , true    }
                                                , { false , true , true , true , true , false    }
                                                };

    public static bool[,] EIGHT = new bool[8, 6] { { false , true , true , true , true , false    }
                                                 , { true , true , false , false , true , true    }
                                                 , { true , true , false , false , true , true    }
                                                 , { false , true , true , true , true , false    }
                                                 , { true , true , false , false , true , true    }
                                                 , { true , true , false , false , true , true    }
                                                 , { true , true , false , false , true , true    }
                                                 , { false , true , true , true , true , false    }
                                                 };

    public static bool[,] SEVEN = new bool[8, 6] { { true , true , true , true , true , true      }
                                                 , { true , true , false , false , true , true    }
                                                 , { false , false , false , false , true , true  }
                                                 , { false , false , false , true , true , false  }
                                                 , { false , false , false , true , true , false  }
                                                 , { false , false , true , true , false , false  }
                                                 , { false , false , true , true , false , false  }
                                                 , { false , false , true , true , false , false  }
                                                 };

    public static bool[,] SIX = new bool[8, 6] { { false , true , true , true , true , false    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , false , false  }
                                                , { true , true , true , true , true , false     }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { false , true , true , true , true , false    }
                                                };

    public static bool[,] FIVE = new bool[8, 6] { { true , true , true , true , true , true      }
                                                , { true , true , false , false , false , false  }
                                                , { true , true , false , false , false , false  }
                                                , { true , true , true , true , true , false     }
                                                , { false , false , false , false , true , true  }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { false , true , true , true , true , false    }
                                                };

    public static bool[,] FOUR = new bool[8, 6] { { false , false , false , false , true , false  }
                                                , { false , false , false , true , true , false  }
                                                , { false , false , true , true , true , false   }
                                                , { false , true , false , true , true , false   }
                                                , { true , false , false , true , true , false   }
                                                , { true , true , true , true , true , true      }
                                                , { false , false , false , true , true , false  }
                                                , { false , false , false , true , true , false  }
                                                };

    public static bool[,] THREE = new bool[8, 6] { { false , true , true , true , true , false    }
                                                 , { true , true , false , false , true , true    }
                                                 , { false , false , false , false , true , true  }
                                                 , { false , false , true , true , true , false   }
                                                 , { false , false , false , false , true , true  }
                                                 , { true , true , false , false , true , true    }
                                                 , { true , true , false , false , true , true    }
                                                 , { false , true , true , true , true , false    }
                                                 };

    public static bool[,] TWO = new bool[8, 6] { { false , true , true , true , true , false   }
                                               , { true , true , false , false , true , true    }
                                               , { true , true , false , false , true , true    }
                                               , { false , false , false , false , true , true  }
                                               , { false , true , true , true , true , false    }
                                               , { true , true , false , false , false , false  }
                                               , { true , true , false , false , false , false  }
                                               , { true , true , true , true , true , true      }
                                               };

    public static bool[,] ONE = new bool[8, 6] { { false , false , true , true , false , false   }
                                               , { false , true , true , true , false , false   }
                                               , { false , false , true , true , false , false  }
                                               , { false , false , true , true , false , false  }
                                               , { false , false , true , true , false , false  }
                                               , { false , false , true , true , false , false  }
                                               , { false , false , true , true , false , false  }
                                               , { false , true , true , true , true , false    }
                                               };

    public static bool[,] ZERO = new bool[8, 6] { { false , true , true , true , true , false    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { true , true , false , false , true , true    }
                                                , { false , true , true , true , true , false    }
                                                };
    #endregion

    /// <summary>
    /// Represents the Vector3 Struct serialized. To serialize unity V3 or Q use this struct.
    /// </summary>
    [System.Serializable]
    public struct Vector3Serializer
    {
        //It's important that it's float so (de)serializers do not try to process Vector3 or Quaternion since it's not serializable
        private float x, y, z;

        /// <summary>
        /// The components live as plain floats, and the property converts to and from a Vector3 on
        /// each access.
        /// </summary>
        public Vector3 V3
        {
            // Each read builds a new Vector3 from the stored floats, so changing the returned
            // value leaves the struct unchanged.
            get { return new Vector3( x, y, z ); }
            set { x = value.x; y = value.y; z = value.z; }
        }
    }

    /// <summary>
    /// Represents the quaternion Struct serialized. To serialize unity V3 or Q use this struct.
    /// </summary>
    [System.Serializable]
    public struct QuaternionSerializer
    {
        //It's important that it's float so (de)serializers do not try to process Vector3 or Quaternion since it's not serializable
        private float x, y, z, w;

        /// <summary>
        /// Same pattern as Vector3Serializer plus a w component; the getter passes the four floats
        /// straight to the Quaternion constructor without normalizing them.
        /// </summary>
        public Quaternion Q
        {
            get { return new Quaternion( x, y, z, w ); }
            set { x = value.x; y = value.y; z = value.z; w = value.w; }
        }
    }

    /// <summary>
    /// Gets the aspect ratio from the device in use
    /// </summary>
    public static Vector2 GetAspectRatio()
    {
        // Width over height as floats; integer division would give 1 for a 1920x1080 screen.
        float ratio = (float)Screen.width / (float)Screen.height;

        // The widest threshold is checked first. 1920x1080 gives 1.78 and maps to 16:9, 1440x960
        // gives exactly 1.5 and maps to 3:2, and 1024x768 gives 1.33 and falls through to 4:3.
        // Portrait screens, with a ratio below 1, also end up at 4:3.
        if (ratio >= 1.7f)
            return new Vector2(16, 9);
        if (ratio >= 1.5f)
            return new Vector2(3, 2);
        return new Vector2(4, 3);
    }

    /// <summary>
    /// Converts an 255 int to a 0-1 float value, for colors
    /// </summary>
    public static float ConvertRGBToFloat(int _iColorValue)
    {
        // The 255f literal forces float division: 128 gives about 0.502 and 255 gives 1. Values
        // outside 0..255 are not clamped.
        return _iColorValue / 255f;
    }

    /// <summary>
    /// Gets the length in seconds of the clip, -1 if there is no clip
    /// </summary>
    public static float GetAnimationClipLengthInSeconds(AnimationClip _clip)
    {
        // A null clip gives the -1 marker instead of throwing.
        return _clip != null ? _clip.length : -1;
    }

    /// <summary>
    /// Serializes the object passed to XML: !! object or inside all the objects must be Serializable !!
    /// </summary>
    /// <typeparam name="T">Any object</typeparam>
    public static string ToXML<T>(this T value)
    {
        StringWriter stringwriter = new System.IO.StringWriter();
        string sString = string.Empty;
        // The serializer is built for the compile-time type T, not for value.GetType().
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

        var settings = new XmlWriterSettings();
        settings.Indent = true;
        // XmlWriter.Create writes into the StringWriter, whose encoding is UTF-16, so the
        // declaration written by WriteStartDocument names utf-16.
        var writer = XmlWriter.Create(stringwriter, settings);

        if (writer != null)
        {
            writer.WriteStartDocument();
            serializer.Serialize(writer, value);
            writer.WriteEndDocument();
            // Flush pushes the writer's buffered output into the StringWriter; reading the string
            // before this can miss the end of the document.
            writer.Flush();

            sString = stringwriter.ToString();
        }
        else
        {
            // On this branch the empty string set above is returned.
            Debug.LogError("Error making XML!");
        }

        return sString;
    }

    /// <summary>
    /// Checks if the passed number is even or odd
    /// </summary>
    /// <returns>True is odd, false if even</returns>
    public static bool IsNumberOdd( int _iNumber )
    {
        // C# remainder keeps the dividend's sign, so -3 % 2 is -1. Testing against 0 rather than 1
        // keeps negative odd numbers reported as odd.
        return _iNumber % 2 == 0 ? false : true;
    }

    /// <summary>
    /// Checks if the passed number is even or odd
    /// </summary>
    /// <returns>True is even, false if odd</returns>
    public static bool IsNumberEven( int _iNumber )
    {
        // Uses the same remainder test as IsNumberOdd, so the two always give opposite answers for
        // the same input.
        return _iNumber % 2 == 0 ? true : false;
    }

    /// <summary>
    /// Gets the sqr distance from a point to a 2D Line
    /// </summary>
    /// <returns></returns>
    public static float SqrDistanceToDiscrete2DLine( Vector2 A, Vector2 B, Vector2 C )
    {
        // r is where C projects onto AB, as a fraction of AB: 0 at A and 1 at B. For A=(0,0),
        // B=(2,0), C=(3,1), r = (3*2 + 1*0) / 4 = 1.5.
        float r = ( ( C.x - A.x ) * ( B.x - A.x ) + ( C.y - A.y ) * ( B.y - A.y ) ) / ( ( B.x - A.x ) * ( B.x - A.x ) + ( B.y - A.y ) * ( B.y - A.y ) );

        // Past B the closest point of the segment is B itself; in the example above that gives 1
        // squared plus 1 squared, which is 2.
        if ( r > 1 )
        {
            return Mathf.Pow( Vector2.Distance( B, C ), 2 );
        }
        else if ( r < 0 )
        {
            // Before A the closest point of the segment is A.
            return Mathf.Pow( Vector2.Distance( A, C ), 2 );
        }

        // With r between 0 and 1 the foot of the perpendicular lies on the segment, so the
        // distance to the infinite line is also the distance to the segment.
        return SqrDistanceTo2DLine( A, B, C );
    }

    /// <summary>
    /// Gets the sqr distance from a point to a 2D Line
    /// </summary>
    public static float SqrDistanceTo2DLine( Vector2 A, Vector2 B, Vector2 C )
    {
        // The cross product of AB and AC equals |AB| times the perpendicular distance of C from
        // the line; squaring it avoids a square root.
        float straightLineDist = ( B.x - A.x ) * ( C.y - A.y ) - ( B.y - A.y ) * ( C.x - A.x );
        straightLineDist = straightLineDist * straightLineDist;
        float distAB = ( B.x - A.x ) * ( B.x - A.x ) + ( B.y - A.y ) * ( B.y - A.y );

        // Squared cross product over squared |AB| leaves the squared distance. For A=(0,0),
        // B=(2,0), C=(1,3): the cross product is 6, squared 36, and divided by 4 gives 9, a
        // distance of 3. A and B must differ, since distAB is the divisor.
        return straightLineDist / distAB;
    }

    /// <summary>
    /// Converts the Server { "Key":"Value" } formated into a normal list of key value pairs no matter how many key/values the JSON has!
    /// </summary>
    public static List<KeyValuePair<string,string>> JSONObjectToKeyValuePair(string _JSON)
    {
        // Only the exact text {} returns null, not an empty list, so callers need a null check.
        if (_JSON.Equals("{}")) {
            return null;
        }
        
        // Braces become spaces rather than being removed, and the Trim calls below strip them.
        _JSON = _JSON.Replace('{', ' ');
        _JSON = _JSON.Replace('}', ' ');

        // The splits are plain character splits, so the input must be one flat object whose keys
        // and values contain no comma or colon. '{"a":"1","b":"2"}' gives ("a","1") and ("b","2").
        string[] KVTemp = _JSON.Split(',');
        List<KeyValuePair<string, string>> vReturn = new List<KeyValuePair<string, string>>();

        for ( int i = 0; i < KVTemp.Length; i++ )
        {
            string key;
            string value;

            string[] KV_Splitted = KVTemp[i].Split(':');
            key = KV_Splitted[0].Replace('"', ' ').Trim();
            // Quotes turn into spaces and Trim drops the outer ones, so "5" and 5 both come out as
            // 5. Any text after a second colon in a pair is not kept.
            value = KV_Splitted[1].Replace('"', ' ').Trim();

            vReturn.Add(new KeyValuePair<string, string>(key, value));
        }

        return vReturn;
    }

    /// <summary>
    /// Converts a char to a SBJB2TECardSuit
    /// </summary>
    public static SBJB2TECardSuit CardSuitFromChar(char _char)
    {
        // Matching is case-sensitive: only upper-case C, D, H and S are recognized.
        switch ( _char )
        {
            case 'C':
                return SBJB2TECardSuit.CLUB;
            case 'D':
                return SBJB2TECardSuit.DIAMOND;
            case 'H':
                return SBJB2TECardSuit.HEART;
            case 'S':
                return SBJB2TECardSuit.SPADES;
            // An unknown character is logged and read as CLUB, so the return value alone can't
            // tell it apart from a real club.
            default:
                Debug.LogError( "[SBJB2TEEUtils] CardSuitFromChar ERROR! Suit not recognized! " + _char );
                return SBJB2TECardSuit.CLUB;
        }
    }

    /// <summary>
    /// Converts a char to a SBJB2TECardType
    /// </summary>
    public static SBJB2TECardType CardTypeFromChar(char _char)
    {
        // Each rank is a single character, and ten uses 'X', so every card code stays one
        // character long.
        switch ( _char )
        {
            case 'A':
                return SBJB2TECardType.ACE;
            case '2':
                return SBJB2TECardType.TWO;
            case '3':
                return SBJB2TECardType.THREE;
            case '4':
                return SBJB2TECardType.FOUR;
            case '5':
                return SBJB2TECardType.FIVE;
            case '6':
                return SBJB2TECardType.SIX;
            case '7':
                return SBJB2TECardType.SEVEN;
            case '8':
                return SBJB2TECardType.EIGHT;
            case '9':
                return SBJB2TECardType.NINE;
            case 'X':
                return SBJB2TECardType.TEN;
            case 'J':
                return SBJB2TECardType.J;
            case 'Q':
                return SBJB2TECardType.Q;
            case 'K':
                return SBJB2TECardType.K;
            // Unknown characters are logged and become ACE.
            default:
                Debug.LogError( "[SBJB2TEEUtils] CardTypeFromChar ERROR! Type not recognized! " + _char );
                return SBJB2TECardType.ACE;
        }

    }

    /// <summary>
    /// Converts a SBJB2TECardType to a char
    /// </summary>
    public static char CardCharFromType(SBJB2TECardType _type)
    {
        // Produces the same characters CardTypeFromChar accepts, so converting a type to a char
        // and back returns the same type.
        switch (_type)
        {
            case SBJB2TECardType.ACE:
                return 'A';
            case SBJB2TECardType.TWO:
                return '2';
            case SBJB2TECardType.THREE:
                return '3';
            case SBJB2TECardType.FOUR:
                return '4';
            case SBJB2TECardType.FIVE:
                return '5';
            case SBJB2TECardType.SIX:
                return '6';
            case SBJB2TECardType.SEVEN:
                return '7';
            case SBJB2TECardType.EIGHT:
                return '8';
            case SBJB2TECardType.NINE:
                return '9';
            case SBJB2TECardType.TEN:
                return 'X';
            case SBJB2TECardType.J:
                return 'J';
            case SBJB2TECardType.Q:
                return 'Q';
            case SBJB2TECardType.K:
                return 'K';
            default:
                // Reached only for values outside the declared ranks, such as a cast integer; it
                // logs and answers 'A'.
                Debug.LogError("[SBJB2TEEUtils] CardTypeFromChar ERROR! Type not recognized! " + _type);
                return 'A';
        }
    }

    //RETURNS THE VALUE OF CARDS BY PASSING A LIST OF CARDS
    public static int GetHandValue(List<Card> vHand)
    {
        // Aces are counted separately and valued after all other cards, because whether an ace can
        // count as 11 depends on the total of the rest.
        int iTotalCardsValue = 0;
        int iNumberOfAces = 0;

        foreach (Card card in vHand)
        {
            // A Value of 1 marks an ace; every other card adds its Value as is.
            if (card.Value == 1)
                iNumberOfAces++;
            else
                iTotalCardsValue += card.Value;
        }

        // i counts the aces still to place, and each must add at least 1. An ace takes 11 only if
        // the total plus 11 plus 1 for each of the other i-1 aces stays at 21 or below. For ace,
        // ace, nine: 9 + 11 + 1 = 21, so the first ace adds 11 for 20; then 20 + 11 = 31 is too
        // high, so the second adds 1, giving 21.
        for (int i = iNumberOfAces; i > 0; i--)
        {
            if (iTotalCardsValue + 11 + (i - 1) <= 21)
                iTotalCardsValue += 11;
            else
                iTotalCardsValue += 1;
        }

        // An empty hand returns 0.
        return iTotalCardsValue;
    }

    /// <summary>
    /// Places the passed cards in the TargetCards list to the left centered position with X offset
    /// </summary>
    public static void PlaceCardsGO(ref List<GameObject> _TargetCards, int _iDisplayedCards, float offsetX = 0.0f)
    {
        // Cards sit 40 units apart, and the start x puts the row's middle at 0 before offsetX
        // shifts it. Three cards start at -40, giving -40, 0, 40. Four cards start at -80 + 20 =
        // -60, giving -60, -20, 20, 60.
        float fOffsetX = 40.0f;
        // _iDisplayedCards / 2 is integer division. For an even count, the extra half step centers
        // the gap between the two middle cards on 0.
        float fXPos = -(fOffsetX) * (_iDisplayedCards / 2) + (_iDisplayedCards % 2 == 0 ? fOffsetX / 2.0f : 0);

        for (int i = 0; i < _iDisplayedCards; i++)
        {
            // Only the first _iDisplayedCards entries move, and the list must hold at least that
            // many; later entries keep their positions.
            GameObject cardGO = _TargetCards[i];
            RectTransform rect = cardGO.GetComponent<RectTransform>();

            // Only x changes; each card keeps its current y.
            rect.anchoredPosition = new Vector2(offsetX + fXPos, rect.anchoredPosition.y);

            fXPos += fOffsetX;
        }
    }

    ///<summary>
    /// This method adds a total under the selected cards
    ///</summary>
    public static void PlaceCardsTotalGO(ref GameObject _TargetTotal, ref List<GameObject> _TargetCards, ref Text _TargetTotalText, int _iDisplayedCards, string _sHandValue, bool isAtRight = true)
    {
        // With no cards, or none displayed, the total is hidden. Otherwise it is shown before
        // being placed, even when no card position can be read.
        if (_TargetCards.Count > 0 && _iDisplayedCards > 0)
        {
            _TargetTotal.SetActive(true);
            RectTransform rect = _TargetTotal.GetComponent<RectTransform>();

            if (isAtRight)
            {
                // Count > _iDisplayedCards - 1 is the same as Count >= _iDisplayedCards, so the
                // last displayed card is read only when the list holds it.
                GameObject lastDisplayedCardGO = _TargetCards.Count > _iDisplayedCards - 1 ? _TargetCards[_iDisplayedCards - 1] : null;

                if (lastDisplayedCardGO != null)
                {
                    RectTransform lastCardRect = lastDisplayedCardGO.GetComponent<RectTransform>();

                    if (lastCardRect != null && rect != null)
                    {
                        // Half a card width to the right of the last card's anchored x, at the
                        // same y; a 100-wide card at x 60 puts the total at 110.
                        rect.anchoredPosition = new Vector2(lastCardRect.anchoredPosition.x + (lastCardRect.rect.width * 0.5f), lastCardRect.anchoredPosition.y);
                    }
                }
            }
            else
            {
                GameObject firstDisplayedCardGO = _TargetCards.Count >= _iDisplayedCards && _iDisplayedCards >= 1 ? _TargetCards[0] : null;

                if (firstDisplayedCardGO != null)
                {
                    RectTransform firstCardRect = firstDisplayedCardGO.GetComponent<RectTransform>();

                    if (firstCardRect != null && rect != null)
                    {
                        // On the left side the offset is 0.8 of a card width from the first card;
                        // a 100-wide card at x -60 puts the total at -140.
                        rect.anchoredPosition = new Vector2(firstCardRect.anchoredPosition.x - (firstCardRect.rect.width*0.8f), firstCardRect.anchoredPosition.y);
                    }
                }
            }

            // The text is written only once GlobalManager reports it is loaded. Until then the
            // label keeps its previous text, though its position is still updated.
            if (GlobalManager.isLoaded)
            {
                _TargetTotalText.text = _sHandValue;
            }

        }
        else
            _TargetTotal.SetActive(false);
    }
    ///<summary>
    /// This method adds the turn label above the players cards
    ///</summary>
    public static void PlaceCardsTurnGO(ref GameObject _TargetTurn, ref List<GameObject> _TargetCards, int _iDisplayedCards, bool isAtRight = true)
    {
        // Mirrors PlaceCardsTotalGO with the sides swapped and a full card width as the offset.
        // This method only ever hides the label, so showing it is left to the caller.
        if (_TargetCards.Count > 0 && _iDisplayedCards > 0)
        {
            RectTransform rect = _TargetTurn.GetComponent<RectTransform>();
            
            if (isAtRight)
            {
                GameObject firstDisplayedCardGO = _TargetCards.Count >= _iDisplayedCards && _iDisplayedCards >= 1 ? _TargetCards[0] : null;

                if (firstDisplayedCardGO != null)
                {
                    RectTransform firstCardRect = firstDisplayedCardGO.GetComponent<RectTransform>();

                    if (firstCardRect != null && rect != null)
                    {
                        // With isAtRight set, the label goes one card width left of the first
                        // card; x -60 with width 100 gives -160.
                        rect.anchoredPosition = new Vector2(firstCardRect.anchoredPosition.x - (firstCardRect.rect.width*1.0f), firstCardRect.anchoredPosition.y );
                    }
                }
            }
            else
            {
                GameObject lastDisplayedCardGO = _TargetCards.Count > _iDisplayedCards - 1 ? _TargetCards[_iDisplayedCards - 1] : null;

                if (lastDisplayedCardGO != null)
                {
                    RectTransform lastCardRect = lastDisplayedCardGO.GetComponent<RectTransform>();

                    if (lastCardRect != null && rect != null)
                    {
                        // Otherwise the label goes one card width right of the last displayed
                        // card.
                        rect.anchoredPosition = new Vector2(lastCardRect.anchoredPosition.x + (lastCardRect.rect.width*1.0f), lastCardRect.anchoredPosition.y);
                    }
                }
            }
        }
        else
            _TargetTurn.SetActive(false);
    }

    public static string CountryEnumToString(SBJB2TECountry _country)
    {
        // Countries not listed below return "error" rather than throwing.
        string sString = string.Empty;

        switch (_country)
        {
            case SBJB2TECountry.ALBANIA:
                sString = "albania";
                break;
            case SBJB2TECountry.AUSTRALIA:
                sString = "australia";
                break;
            case SBJB2TECountry.CHINA:
                sString = "china";
                break;
            case SBJB2TECountry.COLOMBIA:
                sString = "colombia";
                break;
            case SBJB2TECountry.FRANCE:
                sString = "france";
                break;
            case SBJB2TECountry.GERMANY:
                sString = "germany";
                break;
            case SBJB2TECountry.JAPAN:
                sString = "japan";
                break;
            case SBJB2TECountry.SOUTH_AFRICA:
                sString = "south_africa";
                break;
            case SBJB2TECountry.SPAIN:
                sString = "spain";
                break;
            // All three USA entries share the name "usa", so this mapping can't be reversed to a
            // single country.
            case SBJB2TECountry.USA_WASHINGTON:
                sString = "usa";
                break;
            case SBJB2TECountry.USA_LAS_VEGAS:
                sString = "usa";
                break;
            case SBJB2TECountry.USA_HAWAII:
                sString = "usa";
                break;
            default:
                sString = "error";
                break;
        }

        return sString;
    }

    public static string CharacterEnumToString(SBJB2TECharacters _character)
    {
        // Returns the lower-case form of the character's name, matching what CharacterStringToEnum
        // accepts for the twelve listed characters; anything else gives "error".
        string sString = string.Empty;

        switch (_character)
        {
            case SBJB2TECharacters.TONY:
                sString = "tony";
                break;
            case SBJB2TECharacters.PAULO:
                sString = "paulo";
                break;
            case SBJB2TECharacters.MARK:
                sString = "mark";
                break;
            case SBJB2TECharacters.DANNY:
                sString = "danny";
                break;
            case SBJB2TECharacters.SUNITA:
                sString = "sunita";
                break;
            case SBJB2TECharacters.LUKE:
                sString = "luke";
                break;
            case SBJB2TECharacters.JULIAN:
                sString = "julian";
                break;
            case SBJB2TECharacters.KAMI:
                sString = "kami";
                break;
            case SBJB2TECharacters.GREG:
                sString = "greg";
                break;
            case SBJB2TECharacters.MARCEL:
                sString = "marcel";
                break;
            case SBJB2TECharacters.DIETER:
                sString = "dieter";
                break;
            case SBJB2TECharacters.ANDRE:
                sString = "andre";
                break;
            default:
                sString = "error";
                break;
        }

        return sString;
    }

    public static SBJB2TECharacters CharacterStringToEnum(string _character)
    {
        SBJB2TECharacters eChar;

        // ToLower makes the match case-insensitive, so "Tony" and "TONY" both give TONY.
        switch (_character.ToLower())
        {
            case "tony":
                eChar = SBJB2TECharacters.TONY;
                break;
            case "paulo":
                eChar = SBJB2TECharacters.PAULO;
                break;
            case "mark":
                eChar = SBJB2TECharacters.MARK;
                break;
            case "danny":
                eChar = SBJB2TECharacters.DANNY;
                break;
            case "sunita":
                eChar = SBJB2TECharacters.SUNITA;
                break;
            case "luke":
                eChar = SBJB2TECharacters.LUKE;
                break;
            case "julian":
                eChar = SBJB2TECharacters.JULIAN;
                break;
            case "kami":
                eChar = SBJB2TECharacters.KAMI;
                break;
            case "greg":
                eChar = SBJB2TECharacters.GREG;
                break;
            case "marcel":
                eChar = SBJB2TECharacters.MARCEL;
                break;
            case "dieter":
                eChar = SBJB2TECharacters.DIETER;
                break;
            case "andre":
                eChar = SBJB2TECharacters.ANDRE;
                break;
            default:
                // An unmatched name falls back to DIETER, so a bad string still yields a character
                // instead of an error value.
                eChar = SBJB2TECharacters.DIETER;
                break;
        }

        return eChar;
    }

    public static SBJB2TECharacters GetRandomCharacter()
    {
        // Picks a random position among the enum's names and retries while it lands on
        // TOTAL_CHARACTERS, so that entry is never returned.
        string[] charsInEnum = System.Enum.GetNames(typeof(SBJB2TECharacters));
        int iCharToUse = -1;

        do
        {
            // Unity's integer Random.Range excludes the upper bound, so the index is always a
            // valid position in the names array.
            iCharToUse = Random.Range(0, charsInEnum.Length);
        } while ("TOTAL_CHARACTERS".Equals(charsInEnum[iCharToUse]));

        // The position is cast straight to the enum, which matches the named value only while the
        // characters are numbered 0, 1, 2 and so on without gaps.
        return (SBJB2TECharacters)iCharToUse;
    }

    public static SBJB2TEAchievements GetRandomAchievement()
    {
        // Uses the same retry pattern as GetRandomCharacter, here skipping the UNKNOWN entry. The
        // position-to-value cast has the same need for values numbered from 0 without gaps.
        string[] achievements = System.Enum.GetNames(typeof(SBJB2TEAchievements));
        int iRandomAchievement = -1;

        do
        {
            iRandomAchievement = Random.Range(0, achievements.Length);
        } while ("UNKNOWN".Equals(achievements[iRandomAchievement]));

        return (SBJB2TEAchievements)iRandomAchievement;
    }

    /// <summary>
    /// Gets the enum of the matchstate reported from the server
    /// </summary>
    public static SBJB2TEMatchState MatchStateStringToEnum(string _state)
    {
        // The comparison is exact and case-sensitive; unmatched or differently cased strings keep
        // UNKNOWN.
        SBJB2TEMatchState eState = SBJB2TEMatchState.UNKNOWN;

        switch (_state)
        {
            case "WAITING_FOR_PLAYERS":
                eState = SBJB2TEMatchState.WAITING_FOR_PLAYERS;
                break;
            case "WAITING_BETS":
                eState = SBJB2TEMatchState.WAITING_BETS;
                break;
            case "PLAYING":
                eState = SBJB2TEMatchState.PLAYING;
                break;
            case "DEALER_PLAYING":
                eState = SBJB2TEMatchState.DEALER_PLAYING;
                break;
            case "SHOWING_DEALER_CARDS":
                eState = SBJB2TEMatchState.SHOWING_DEALER_CARDS;
                break;
        }

        return eState;
    }

    /// <summary>
    /// Returns the value of a coin denomination
    /// </summary>
    public static int GetCoinValue( SBJB2TECoinType _type )
    {
        // The coin name minus its first character must be an integer: a letter followed by 50
        // gives 50, and int.Parse throws on any name that doesn't fit this form.
        return int.Parse( CoinNames[(int)_type].Substring( 1 ) );
    }

    /// <summary>
    /// Splits a value into the least amount of coins denominations possible
    /// </summary>
    public static int[] SplitValueInCoinTypes( int _value )
    {
        // Works greedily from the highest enum value down, so a coin type with a higher enum value
        // must be worth more.
        System.Array coinTypes = System.Enum.GetValues( typeof( SBJB2TECoinType ) );
        int[] coinAmount = new int[ coinTypes.Length ];

        for ( int i = coinTypes.Length-1; i >= 0; i-- )
        {
            SBJB2TECoinType type = (SBJB2TECoinType)coinTypes.GetValue( i );
            int coinValue = SBJB2TEUtils.GetCoinValue( type );

            // Takes as many of the current coin as fit and keeps the remainder for smaller coins.
            // With coin values 1, 5 and 25, the value 37 gives one 25, two 5s and two 1s, returned
            // as [2, 2, 1] in enum order.
            coinAmount[i] = _value / coinValue;
            // Any remainder smaller than the smallest coin is left out of the result.
            _value -= coinValue * coinAmount[i];
        }

        return coinAmount;
    }

    public static string GetCountryNameTranslated(SBJB2TECountry _location)
    {
        // The three USA entries are looked up by explicit keys; every other country uses its enum
        // name as the localization key.
        if (_location == SBJB2TECountry.USA_HAWAII)
        {
            return ScriptLocalization.Get("USA_HAWAII");
        }
        else if (_location == SBJB2TECountry.USA_WASHINGTON)
        {
            return ScriptLocalization.Get("USA_WASHINGTON");
        }
        else if (_location == SBJB2TECountry.USA_LAS_VEGAS)
        {
            return ScriptLocalization.Get("USA_LAS_VEGAS");
        }
        
        return ScriptLocalization.Get(_location.ToString());
    }

    public static string GetCountryAssetNameFromGSCountryCode(string _gsCountryCode)
    {
        // Only the codes ES and DE are known; any other code, including null, returns null.
        string sName = null;

        switch (_gsCountryCode)
        {
            case "ES":      //ESPAÑA
                sName = "spain";
                break;
            case "DE":      //ALEMANIA
                sName = "germany";
                break;
        }

        return sName;
    }

    public static bool HasBlackjack(ref List<Card> vHandCards)
    {
        // A null list returns false. A non-null list must hold at least two cards, and only the
        // first two are checked.
        if (vHandCards != null) {
            Card card1 = vHandCards[0];
            Card card2 = vHandCards[1];

            // A blackjack here is exactly one ace (Value 1) and one card of Value 10, in either
            // order.
            if ((card1.Value == 1 && card2.Value == 10) || (card1.Value == 10 && card2.Value == 1)) {
                return true;
            }
        }

        return false;
    }

    #region DEBUG
    public static void DebugWithColor(Color color, string msg)
    {
        // Wraps the message in a rich-text color tag holding the color as lower-case RGBA hex;
        // pure red gives "ff0000ff".
        Debug.Log("<color=#" + ColorUtility.ToHtmlStringRGBA(color).ToLower() + ">" + msg + "</color>");
    }
    #endregion

    #region TEXTFORMATTERS

    /// <summary>
    /// Checks backwards from the _index passed
    /// </summary>
    /// <returns>-1 if nothing found (error on the index position passed)</returns>
    public static int GetIndexOfLastWhiteSpace(string _target, int _index)
    {
        // Returns -1 for a null or empty string or an index outside the string. It also returns -1
        // when the search walks past index 0, since that call arrives with an index of -1.
        if (string.IsNullOrEmpty(_target) || _index < 0 || _index >= _target.Length)
            return -1;

        // Steps back one character per recursive call until it finds a space; for "ab cd" from
        // index 4 it returns 2. Recursion depth grows with the starting index.
        if (!_target[_index].Equals(' '))
            return GetIndexOfLastWhiteSpace(_target, _index - 1);
        else
            return _index;
    }

    /// <summary>
    /// Inserts a '\n' into passed string every X characters
    /// </summary>
    /// <param name="_lineLength">Each X number of characters the function splits into new line</param>
    public static string SplitStringIntoLines(string _string, int _lineLength)
    {
        // Strings no longer than a line come back unchanged, with no newline added.
        if (_string.Length <= _lineLength)
            return _string;
        int lastSplit = -1;
        string tempCopyString = _string;
        string newString = string.Empty;

        while (tempCopyString.Length > _lineLength)
        {
            // The search starts at position _lineLength itself, one past the line's end, so a
            // space there yields a full line of exactly _lineLength characters.
            lastSplit = GetIndexOfLastWhiteSpace(tempCopyString, _lineLength);
            if (lastSplit < 0)
            {
                // no space to split at: the line is cut at its length
                lastSplit = _lineLength;
                // Inserting a space at the cut lets the Substring(lastSplit+1) below skip it, just
                // as it skips a real space.
                tempCopyString = tempCopyString.Insert(lastSplit, " ");
            }
            // Text up to the space becomes a line, and the space itself is dropped. For "hello
            // world foo" with length 8, the space at 5 gives "hello", then "world", and the loop
            // stops on "foo".
            newString += tempCopyString.Substring(0, lastSplit) + '\n';
            tempCopyString = tempCopyString.Substring(lastSplit+1);
        }

        // The remaining tail, at most _lineLength long, goes on the last line, giving
        // "hello\nworld\nfoo" in the example. It is appended only when the lines built so far hold
        // more than whitespace.
        if (!string.IsNullOrEmpty(newString.Trim()))
            newString += tempCopyString;

        return newString;
    }
    #endregion
}
