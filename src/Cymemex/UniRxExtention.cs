// Declared so that the VIP dialogs' `using Cymemex.UniRxExtention;` resolves; they use nothing from it
// (their UnityEvent.AsObservable comes from UniRx).
namespace Cymemex.UniRxExtention { }
