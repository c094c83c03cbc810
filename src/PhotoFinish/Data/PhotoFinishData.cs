// Namespace of the game's data types. ResourceManager imports it but uses none of its types,
// so the namespace is all that is needed.
namespace PhotoFinish.Data
{
}
