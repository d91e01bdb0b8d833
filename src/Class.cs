using UnityEngine;

public class Class : MonoBehaviour
{
	/// <summary>
	/// Every event method is empty, so this component has no effect.
	/// </summary>
	void Awake()
	{
		
	}

	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
	private void FixedUpdate()
	{
		
	}
	private void LateUpdate()
	{
		
	}
}
