/*
 * Returns a random integer between min and max, both included.
 */
using UnityEngine;

public class TGUnityUtilities : MonoBehaviour 
{
	public static int RandomNumber( int min, int max )
    {
        int result = min;
        while( true )
        {
            // Integer Range excludes its upper bound, so RandomNumber(1, 3) calls Range(1, 4) and
            // returns 1, 2 or 3.
            result = UnityEngine.Random.Range( min, max + 1);
            if( result <= max )
                break;
        }
        return result;
    }
}
