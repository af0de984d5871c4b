/*
 * Holds references to a check panel and its true and false text objects, exposes the most recently
 * awakened instance statically, and zeroes checkLong in Awake.
 */
using UnityEngine;

public class ShowCheckVailText : MonoBehaviour
{
    public static ShowCheckVailText instance;
    public GameObject checkVailObj;
    public GameObject checkVailTextTrue;
    public GameObject checkVailTextFalse;

    public long checkLong;

    void Awake()
    {
        instance = this;
        checkLong = 0;
    }
}
