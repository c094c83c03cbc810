// Namespace of the company logging library. ResourceManager imports it but uses none of
// its types (its Logger calls bind to the global Logger class), so the namespace is all that is needed.
namespace VeldaRo.Logger
{
}
