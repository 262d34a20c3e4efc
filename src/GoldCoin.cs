/*
 * Per-coin data: a shadow object and a destination, which defaults to the origin.
 */
using UnityEngine;

public class GoldCoin : MonoBehaviour
{
	public GameObject m_shadow;
	public Vector3 m_dest = Vector3.zero;
}
