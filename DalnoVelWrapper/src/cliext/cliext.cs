/*
 * Declares empty marker classes. The first three have a copy constructor that takes another
 * instance and does nothing. The others have only the implicit default constructor.
 */
namespace cliext
{
	internal class input_iterator_tag
	{
		public input_iterator_tag(input_iterator_tag other)
		{
		}

		public input_iterator_tag()
		{
		}
	}

	internal class output_iterator_tag
	{
		public output_iterator_tag(output_iterator_tag other)
		{
		}

		public output_iterator_tag()
		{
		}
	}

	internal class _Int_iterator_tag
	{
		public _Int_iterator_tag(_Int_iterator_tag other)
		{
		}

		public _Int_iterator_tag()
		{
		}
	}

	internal class forward_iterator_tag
	{
	}

	internal class bidirectional_iterator_tag
	{
	}

	internal class random_access_iterator_tag
	{
	}

	internal class ContiguousIteratorTag
	{
	}

	internal class IteratorCategoryTag
	{
	}
}
