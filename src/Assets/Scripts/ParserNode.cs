/*
 * A tree node: data and inner data of type T, named attributes, and child nodes.
 */
using System.Collections.Generic;

public class ParserNode<T> {
	public T data;
	public T innerData;
	public Dictionary<string, T> attributes = new Dictionary<string, T>();
	public List<ParserNode<T>> children = new List<ParserNode<T>>();
}
