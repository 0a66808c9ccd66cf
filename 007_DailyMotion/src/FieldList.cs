namespace DailyMotion
{
    /// <summary>
    /// Call arguments that only name the fields to return: serialized as {"fields": ...}.
    /// </summary>
    public class FieldList<T>
    {
        public T fields;

        public FieldList(T fields)
        {
            this.fields = fields;
        }
    }
}
