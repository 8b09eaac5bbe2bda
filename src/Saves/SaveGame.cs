/*
 * Declares an empty SaveGame class with no fields or methods.
 */
namespace Saves
{
    public class SaveGame
    {
    }
}
