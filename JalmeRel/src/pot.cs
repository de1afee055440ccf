/*
 * A struct holding one list of Vozlisce2; copies of it share that list, which starts null.
 */
using System.Collections.Generic;

namespace JalmeRel
{
    public struct pot
    {
        public List<Vozlisce2> vozlisca;
    }
}
