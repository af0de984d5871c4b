/*
 * A component with no behaviour, holding one static sendID for other code.
 */
using UnityEngine;

public class SendMail : MonoBehaviour
{
	public static int sendID;
}
