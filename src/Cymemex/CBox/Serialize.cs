// Declared so that `using Cymemex.CBox;` and `using Cymemex.CBox.Serialize;` resolve; nothing in src/ is in them.
namespace Cymemex.CBox.Serialize { }
