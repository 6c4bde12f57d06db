namespace Alrotec.XEngine.Input.Pattern
{
    // The pattern matched event
    public delegate void PatternMatchedMethod();
}
