/*
 * Three item appearance modes numbered 0 to 2 in listed order, with Standard as 0 and therefore
 * the default value.
 */
namespace Base
{
    public enum ItemAppearance
    {
        Standard,  //появление предметов aka пушка
		Big, //запускается с пришествием босса
		Text //длинное отображение сообщение (два предложения)
	}
}
