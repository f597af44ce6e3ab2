/*
 * Wraps a web-view plugin component that lives on its own GameObject, kept across scene loads.
 * Open, Close and the margin setters pass straight through to the plugin, and messages from page
 * JavaScript are forwarded to Callback.
 */
using UnityEngine;

public class WebViewController : MonoBehaviour{

  Cymemex.Plugin.UnityWebViewPlugin plugin;

  public System.Action<string> Callback {
    get; set;
  }

  void Awake(){
    var go = new GameObject();
    go.name = "UnityWebViewPlugin";
    plugin = go.AddComponent<Cymemex.Plugin.UnityWebViewPlugin>();

    // DontDestroyOnLoad on a component applies to its whole GameObject, so the plugin object
    // survives scene changes independently of this controller.
    DontDestroyOnLoad(plugin);
  }

  void Start(){
    // Runs after Awake has created the plugin, and registers CallFromJS as the handler for page
    // messages.
    plugin.Initialize(CallFromJS);
  }

  void OnDestroy(){
    // Release is called when this controller is destroyed, even though the plugin's GameObject
    // itself persists.
    plugin.Release();
  }

  public void Open(string url){
    plugin.Open(url);
  }

  public void Close(){
    plugin.Close();
  }

  public void SetMargins(int left,int top,int right,int bottom){
    plugin.SetMargins(left,top,right,bottom);
  }

  public void SetMarginsInCanvas(RectTransform t){
    plugin.SetMarginsInCanvas(t);
  }

  public void SetMarginsInCanvas(RectTransform t,Canvas canvas){
    plugin.SetMarginsInCanvasCamera(t,canvas);
  }

  void CallFromJS(string message){
    // Messages arriving while Callback is null are dropped.
    if (Callback != null) Callback(message);
  }
}
