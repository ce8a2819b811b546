// Namespaces that the scripts import; they hold no types of their own.
namespace MySpace.Model {}
namespace MySpace.ErrorLogic {}
namespace MySpace.GameController {}
