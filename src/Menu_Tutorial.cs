/*
 * Tutorial screen with only the behavior it inherits from Menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Tutorial : Menu
{
}
