/*
 * Plain data for one store upgrade: its texts, cost, level, list index and save key.
 */
using UnityEngine;

public class Purchase
{
    public string m_title;
    public string m_subTitle;
    public int m_coinsRequired;
    public int m_currentLevel;
    public int m_index;
    public string m_key;
}
