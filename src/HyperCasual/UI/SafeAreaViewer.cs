/*
 * Empty component marked to run in edit mode, with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI
{
	[ExecuteInEditMode]
	public class SafeAreaViewer : MonoBehaviour
	{
		
	}
}
