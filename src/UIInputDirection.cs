/*
 * Four UI navigation directions, plus none when there is no direction.
 */
using Rewired;

public enum UIInputDirection
{
    up, down, right, left, none
}
