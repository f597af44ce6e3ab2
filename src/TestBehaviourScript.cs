using UnityEngine;

public class TestBehaviourScript : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void TestCall()
    {
        // The color tag only renders in Unity's console; other log sinks show raw markup.
        Debug.Log("<color=yellow>Test Call</color>");
    }

}
