using UnityEngine;

public class PortalController : MonoBehaviour {

	public bool entrance;
	/// <summary>
	/// Where an entrance leads.
	/// </summary>
	public PortalController exit;
}
