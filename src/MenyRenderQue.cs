using UnityEngine;

/// <summary>
/// Forces MenuMat's render queue to queNum every frame, overriding any other change.
/// </summary>
public class MenyRenderQue : MonoBehaviour
{
	public Material MenuMat;

	public int a = 0;
	public int queNum=0;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        MenuMat.renderQueue = queNum;
    }
}
