/*
 * Declares a callback signature taking the sender object and a decimal value.
 */
namespace BelroVio.Controls
{
    public delegate void ValueChangedHandler(object sender, decimal value);
}
