/*
 * Transducer kinds exposed to COM, with -1 for an undefined kind.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8FD08D55-EC91-4456-8744-93A84A323F39"), ComVisible(true)]
    public enum TransducerTypes
    {
        TransducerTypeUndefined = -1,
        /// <summary>
        /// Later members count up from here, so ProximitySensor is 2 and Manometer is 8.
        /// </summary>
        TransducerTypeAllPurpose = 1,
        TransducerTypeProximitySensor,
        TransducerTypeAccelerometer,
        TransducerTypeVelocimeter,
        TransducerTypeTachometer,
        TransducerTypePhasometer,
        TransducerTypeThermometer,
        TransducerTypeManometer
    }
}
