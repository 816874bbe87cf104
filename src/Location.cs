/*
 * Holds one map location's id, texts, prizes and whether it is open.
 */
using UnityEngine;

public class Location : MyNullable
{
    public int id;
    public string name;
    public string description;
    public int zvalue;
    public int cashPrize;
    public int coinPrize;
    public bool isOpen;
}
