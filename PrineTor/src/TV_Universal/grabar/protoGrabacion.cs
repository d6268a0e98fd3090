/*
 * Declares pause, resume, a finish check and asynchronous disposal for implementations.
 */
using System;
using System.Threading.Tasks;

namespace TV_Universal.grabar
{
    interface protoGrabacion
    {

        Boolean getFin();
        Task Dispose();

        void Pausar();
        void Reanudar();



    }
}
