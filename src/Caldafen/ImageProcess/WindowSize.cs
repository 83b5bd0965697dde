/*
 * Int-backed enum of square window sizes whose numeric value is the side length, covering every
 * odd size from 3 to 51.
 */
namespace Caldafen.ImageProcess
{
    public enum WindowSize : int
    {
        /// <summary>
        /// Casting a member to int gives its side length, so x5x5 yields 5, and each odd size
        /// leaves a single centre element.
        /// </summary>
        x3x3 = 3,
        x5x5 = 5,
        x7x7 = 7,
        x9x9 = 9,
        x11x11 = 11,
        x13x13 = 13,
        x15x15 = 15,
        x17x17 = 17,
        x19x19 = 19,
        x21x21 = 21,
        x23x23 = 23,
        x25x25 = 25,
        x27x27 = 27,
        x29x29 = 29,
        x31x31 = 31,

        x33x33 = 33,
        x35x35 = 35,
        x37x37 = 37,
        x39x39 = 39,
        x41x41 = 41,
        x43x43 = 43,
        x45x45 = 45,
        x47x47 = 47,
        x49x49 = 49,
        x51x51 = 51
    }
}
