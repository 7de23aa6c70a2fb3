/*
 * Each time Space is released, starts 100 DOTween moves on tr. Each move shifts it 50 units along
 * x toward the other side of zero over half a second, then starts the next move when it completes.
 */
using DG.Tweening;
using UnityEngine;

public class TestTween : MonoBehaviour
{
    public Transform tr;

	void Start () 
    {
	    
	}
	
	void Update () 
    {
	    if (Input.GetKeyUp(KeyCode.Space))
	    {
            for (int j = 0; j < 100; j++)
	        {
	            StartTween();
	        }
	    }
	}

    void StartTween()
    {
        var localPosition = tr.localPosition;
        // An x above 0 steps by -50 and any other x by +50, e.g. 20 goes to -30 and then back to
        // 20.
        localPosition.x += 50*(localPosition.x > 0 ? -1 : 1);
        tr.DOLocalMove(localPosition, 0.5f).OnComplete(StartTween);
    }

    void SetValue(Vector3 value)
    {
        tr.localPosition = value;
    }

    Vector3 GetValue()
    {
        return tr.localPosition;
    }
}
