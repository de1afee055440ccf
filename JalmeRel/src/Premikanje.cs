/*
 * Directions of movement, plus standing still, exploding and placing a bomb.
 */
namespace JalmeRel
{
    public enum Premikanje
    {
        Gor, //0
        Dol, //1
        Levo, //2
        Desno, //3
        Miruje, //4
        Eksplozija, //5
        postaviBombo //6
        
    }
}
