/*
 * Describes a road piece as a component: its type, length, entry and exit directions, and the
 * child objects that mark coin, power, hurdle and lamp spots. At start it names its coins using a
 * counter shared by every road. EnableGoldCoins later shows or hides each coin together with its
 * shadow, and shifts them sideways when showing them.
 */
using UnityEngine;

public enum RoadType
{
    kType1,
    kType2,
    kType3,
    kType4,
    kType5,
};

// A road's entries and exits, seen from its own start: a straight road exits north.
public enum Direction
{
    kNorth,
    kEast,
    kWest,
};

public class RoadInfo : MonoBehaviour
{
    public RoadType m_type;
    public float m_length;
    public GameObject[] m_GOs;
    public Direction[] m_entry;
    public Direction[] m_exit;
    public GameObject[]    m_goldCoins;
    public GameObject[] m_goldCoinShadows;
    public GameObject[] m_goldCoinPositions;
    
    public GameObject m_powerPositioner;
    
    public GameObject[] m_hurdlePositions;
    
    public GameObject[] m_lampPositions;
    
    /// <summary>
    /// The counter is static, so numbering continues across every RoadInfo. For example, two roads
    /// with three coins each name them GoldCoin_1 to GoldCoin_6.
    /// </summary>
    private static int m_goldCoinCounter = 0;
    
    private void Start() 
    {
        for(int i = 0; i < m_goldCoins.Length; i++)
        {
            GameObject goldCoin = m_goldCoins[i];
            m_goldCoinCounter++;
            goldCoin.name = "GoldCoin_" + m_goldCoinCounter;
        }
    }
    
    Vector3 tempVector = Vector3.zero;
    /// <summary>
    /// m_goldCoinShadows must be at least as long as m_goldCoins, because entry i pairs coin i with
    /// shadow i.
    /// </summary>
    public void EnableGoldCoins(bool bEnable, float xPos)
    {
        for(int i = 0; i < m_goldCoins.Length; i++)
        {
            GameObject goldCoin = m_goldCoins[i];
            goldCoin.SetActive(bEnable);
            GameObject goldCoinShadow = m_goldCoinShadows[i];
            goldCoinShadow.SetActive(bEnable);
            if(bEnable && m_goldCoinPositions.Length > 0)
            {
                Vector3 coinPosition = goldCoinShadow.transform.position;
                // The shift adds xPos to the shadow's current x, so it builds up over repeated
                // enabling calls. Example: a shadow at (1, 0, 5) with xPos 2 moves to (3, 0, 5),
                // and its coin moves to (3, 0.2, 5).
                tempVector.x = coinPosition.x + xPos;
                tempVector.y = coinPosition.y;
                tempVector.z = coinPosition.z;
                goldCoinShadow.transform.position = tempVector;
                tempVector.y = coinPosition.y + 0.2f;
                goldCoin.transform.position = tempVector;
            }
        }
    }
}
