/*
 * Empty class with only a parameterless constructor and no members.
 */
namespace DradeTia {
    class Midi {
        public Midi() {
        }
    }
}
