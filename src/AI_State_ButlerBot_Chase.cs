/*
 * Chase state for this bot, with all behaviour taken unchanged from the base chase state.
 */
using UnityEngine;

public class AI_State_ButlerBot_Chase : AI_State_Chase
{
}
